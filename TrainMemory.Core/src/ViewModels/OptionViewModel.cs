using TrainMemory.Core.Models;
using Xamarin.Forms;

namespace TrainMemory.Core.ViewModels
{
    /// <summary>
    /// One tile of a step: a word, number, picture, shape or colour, shown by its WordState.
    /// </summary>
    public class OptionViewModel : NotifiedModel
    {
        private WordState _state;

        public Word Word { get; set; }
        public string OptionText => Word?.Text;
        public ImageSource OptionImageSource { get; set; }

        /// <summary>
        /// The tile's own colour in the colour game, shown while memorizing.
        /// </summary>
        public Color OptionColor { get; set; } = Color.Transparent;

        public WordState State
        {
            get => _state;
            set
            {
                _state = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(BackColor));
                OnPropertyChanged(nameof(ShowLabel));
                OnPropertyChanged(nameof(IsVisible));
            }
        }

        public Color BackColor
        {
            get
            {
                switch (State)
                {
                    case WordState.Correct:
                        return Color.Green;
                    case WordState.Incorrect:
                        return Color.Red;
                    case WordState.Hide:
                        return Color.LightGray;
                    case WordState.Pair:
                        return Color.Orange;
                    default:
                        return OptionColor;
                }
            }
        }

        public bool ShowLabel => State != WordState.Hide;
        public bool IsVisible => State != WordState.Hide;
    }
}
