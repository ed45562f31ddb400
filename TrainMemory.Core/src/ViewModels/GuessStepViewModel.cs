using System.Collections.Generic;

namespace TrainMemory.Core.ViewModels
{
    /// <summary>
    /// One step of a game as the game pages bind it; the engine changes it in place.
    /// </summary>
    public class GuessStepViewModel : NotifiedModel
    {
        private OptionViewModel _correctOption;
        private StepState _state;
        private int _score;
        private double _progress;
        private string _time = "00:00";
        private string _navigationImageSource;

        public IList<OptionViewModel> Options { get; set; }
        public string StepDescription { get; set; }

        /// <summary>
        /// The option the player is asked to find.
        /// </summary>
        public OptionViewModel CorrectOption
        {
            get => _correctOption;
            set { _correctOption = value; OnPropertyChanged(); }
        }

        public StepState State
        {
            get => _state;
            set { _state = value; OnPropertyChanged(); }
        }

        public int Score
        {
            get => _score;
            set { _score = value; OnPropertyChanged(); }
        }

        public double Progress
        {
            get => _progress;
            set { _progress = value; OnPropertyChanged(); }
        }

        public string Time
        {
            get => _time;
            set { _time = value; OnPropertyChanged(); }
        }

        public string NavigationImageSource
        {
            get => _navigationImageSource;
            set { _navigationImageSource = value; OnPropertyChanged(); }
        }
    }
}
