/*
 * Runs a picture-guessing round on a Xamarin.Forms page, using the step view model returned by
 * GuessOptionGameEngine as its BindingContext. The navigation button starts, pauses or advances
 * the game depending on the current step state. Tapping one of nine frames submits the matching
 * option to the engine. After each accepted button click the engine is asked whether the game is
 * completed; if so it is disposed and the finish page is shown with the current score.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using TrainMemory.Core.Game;
using TrainMemory.Core.Models;
using TrainMemory.Core.Services;
using TrainMemory.Core.ViewModels;
using TrainMemory.Core.Views;
using Xamarin.Forms.Xaml;

namespace TrainMemory.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GuessOnlyPictureGamePage : ContentPage, IDisposable
    {
        /// <summary>
        /// Debounce timestamp, starting at construction time, so a click within 600 ms of the page
        /// being created is also ignored.
        /// </summary>
        private DateTime _lastClickTime = DateTime.Now;
        private GuessOptionGameEngine _gameEngine;

        /// <summary>
        /// Yields null when the application's main page is not a MainPage.
        /// </summary>
        private MainPage MainPage => Application.Current.MainPage as MainPage;

        public GuessOnlyPictureGamePage(OptionGameType type)
        {
            InitializeComponent();
            Localize(type);
            RemoveAd();

            _gameEngine = new GuessOptionGameEngine(type, 9, 5);
            // The step returned here becomes the BindingContext that every handler casts back to
            // GuessStepViewModel.
            var step = _gameEngine.InitGame();
            BindingContext = step;
            // Only iOS subscribes to AppSleep; Dispose removes the handler.
            HandleIosDisappearing();
        }

        private void HandleIosDisappearing()
        {
            if(Device.RuntimePlatform == Device.iOS)
                ((App) Application.Current).AppSleep += AppOnSleep;
        }

        private void AppOnSleep(object sender, EventArgs e)
        {
            // Routing sleep through OnDisappearing pauses the running game.
            OnDisappearing();
        }

        private async Task ShowFinishPage()
        {
            var currentStep = BindingContext as GuessStepViewModel;
            await MainPage.NavigateToPage(new NavigationPage(new FinishPage(currentStep.Score)));
        }

        private async void ButtonNavigationOnClicked(object sender, EventArgs e)
        {
            // For example, a click at 500 ms after the last accepted one is dropped, while one at
            // 601 ms is handled.
            if (_lastClickTime.AddMilliseconds(600) >= DateTime.Now)
                return;

            _lastClickTime = DateTime.Now;
            var currentStep = BindingContext as GuessStepViewModel;
            switch (currentStep.State)
            {
                case StepState.Default:
                case StepState.Paused:
                    _gameEngine.Start();
                    break;
                case StepState.InProgress:
                    _gameEngine.Pause();
                    break;
                case StepState.Finished:
                    // Only a finished step replaces the BindingContext; start and pause act on the
                    // existing step.
                    BindingContext = _gameEngine.GoToNextStep();
                    break;
            }

            // Checked after every accepted click, whichever branch ran.
            if (_gameEngine.IsGameCompleted())
            {
                _gameEngine.DisposeGame();
                await ShowFinishPage();
            }
        }
        
        private void ImageOnTapped(object sender, EventArgs e)
        {
            var model = BindingContext as GuessStepViewModel;
            // Taps count only while a round is running.
            if (model.State != StepState.InProgress)
                return;

            var frame = sender as Frame;
            // Stays 0 when the sender matches none of the frames.
            int index = 0;
            if (frame == Frame0)
                index = 0;
            if (frame == Frame1)
                index = 1;
            if (frame == Frame2)
                index = 2;
            if (frame == Frame3)
                index = 3;
            if (frame == Frame4)
                index = 4;
            if (frame == Frame5)
                index = 5;
            if (frame == Frame6)
                index = 6;
            if (frame == Frame7)
                index = 7;
            if (frame == Frame8)
                index = 8;

            // Options must hold an entry at each frame index from 0 to 8.
            _gameEngine.HandleStep(model.Options[index]);
        }

        private void Localize(OptionGameType type)
        {
            var localizer = DependencyService.Get<ILocalizer>();
            Title = localizer.GetString("GuessPictureGamePage.PartShapeTitle");
            LabelScoreDescription.Text = localizer.GetString("GuessPictureGamePage.LabelScoreDescription");
        }

        private void RemoveAd()
        {
            var settings = DependencyService.Get<AppSettings>();
            // The full version drops the first child of the grid and collapses row 0, which
            // assumes the ad occupies both.
            if (!settings.IsLite)
            {
                Grid.Children.RemoveAt(0);
                Grid.RowDefinitions[0].Height = 0;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // The null check is needed because Dispose sets the engine to null.
            _gameEngine?.Pause();
        }

        public void Dispose()
        {
            // Exceptions are swallowed, so a repeated Dispose with a null engine fails silently.
            try
            {
                ((App)Application.Current).AppSleep -= AppOnSleep;
                _gameEngine.DisposeGame();
                _gameEngine = null;
            }
            catch { }
        }
    }
}
