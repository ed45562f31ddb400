/*
 * Runs one round of the option-guessing memory game. The constructor trims the option grid, sets
 * the title and score label, removes the first grid row when the build isn't lite, and binds the
 * engine's first step to the page. Option taps pass the chosen option to the engine. The
 * navigation button starts, pauses or advances the game. When the engine reports completion, the
 * page disposes the game and navigates to a finish page showing the score. Leaving the page, or
 * app sleep on iOS, pauses the engine, and Dispose detaches the sleep handler and releases the
 * engine.
 */
using System;
using System.Threading.Tasks;
using TrainMemory.Core.Game;
using TrainMemory.Core.Models;
using TrainMemory.Core.Services;
using TrainMemory.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TrainMemory.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GuessWordGamePage : ContentPage, IDisposable
    {
        /// <summary>
        /// Created in the constructor and set to null by Dispose, which is why OnDisappearing uses
        /// a null-conditional call.
        /// </summary>
        private GuessOptionGameEngine _gameEngine;

        private MainPage MainPage => Application.Current.MainPage as MainPage;

        /// <summary>
        /// Initialised at construction, so a navigation click within the first 600 ms after the
        /// page is built is ignored.
        /// </summary>
        private DateTime _lastClickTime = DateTime.Now;
        
        public GuessWordGamePage(OptionGameType type, int optionCount = 9)
        {
            InitializeComponent();
            InitOptionsViewCount(optionCount);
            Localize(type);
            RemoveAd();
            _gameEngine = new GuessOptionGameEngine(type, optionCount:optionCount);
            // The step returned here becomes the binding context, and both click handlers read its
            // State and Options from it.
            var step = _gameEngine.InitGame();
            base.BindingContext = step;
            HandleIosDisappearing();
        }

        private void HandleIosDisappearing()
        {
            // On iOS, ContentPage doesn't call Disappearing event when go to background mode.
            // So custom sleep event in app gives me opportunity to handle this case.
            if (Device.RuntimePlatform == Device.iOS)
                ((App) Application.Current).AppSleep += AppOnSleep;
        }

        private void AppOnSleep(object sender, EventArgs e) => OnDisappearing();

        private async Task ShowFinishPage()
        {
            var currentStep = BindingContext as GuessStepViewModel;
            await MainPage.NavigateToPage(
                new NavigationPage(new FinishPage(currentStep.Score)));
        }


        private void OptionOnTapped(object sender, EventArgs e)
        {
            var currentStep = BindingContext as GuessStepViewModel;
            // Taps while the step is in the Default, Paused or Finished state do nothing.
            if(currentStep.State != StepState.InProgress)
                return;

            var frame = sender as Frame;
            // A sender that matches none of the frames falls through with index 0; a tap on Frame7
            // selects Options[7].
            var optionIndex = 0;
            if (frame == Frame0)
                optionIndex = 0;
            if (frame == Frame1)
                optionIndex = 1;
            if (frame == Frame2)
                optionIndex = 2;
            if (frame == Frame3)
                optionIndex = 3;
            if (frame == Frame4)
                optionIndex = 4;
            if (frame == Frame5)
                optionIndex = 5;
            if (frame == Frame6)
                optionIndex = 6;
            if (frame == Frame7)
                optionIndex = 7;
            if (frame == Frame8)
                optionIndex = 8;
            if (frame == Frame9)
                optionIndex = 9;
            if (frame == Frame10)
                optionIndex = 10;
            if (frame == Frame11)
                optionIndex = 11;

            // With 9 options, Frame9 to Frame11 were removed from the grid, so only indices 0 to 8
            // can be reached here.
            _gameEngine.HandleStep(currentStep.Options[optionIndex]);
        }

        private async void ButtonNavigationOnClicked(object sender, EventArgs e)
        {
            // Debounce example: after a click at time t, a click at t+500 ms is dropped, while one
            // at t+700 ms is handled and becomes the new reference time.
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
                    // Only a finished step replaces the binding context. The other states change
                    // the current step through the engine.
                    BindingContext = _gameEngine.GoToNextStep();
                    break;
            }

            // Checked after every click that passes the debounce, whatever branch ran.
            if (_gameEngine.IsGameCompleted())
            {
                _gameEngine.DisposeGame();
                await ShowFinishPage();
            }
        }

        private void Localize(OptionGameType type)
        {
            var localizer = DependencyService.Get<ILocalizer>();
            if (type == OptionGameType.Word)
                Title = localizer.GetString("GuessWordGamePage.WordTitle");
            else if (type == OptionGameType.Number)
                Title = localizer.GetString("GuessWordGamePage.NumberTitle");
            else if (type == OptionGameType.Decimal)
                Title = localizer.GetString("GuessWordGamePage.DecimalTitle");
            else if (type == OptionGameType.Mix)
                Title = localizer.GetString("GuessWordGamePage.MixTitle");

            LabelScoreDescription.Text = localizer.GetString("GuessWordGamePage.LabelScoreDescription");
        }
        private void RemoveAd()
        {
            var appSettings = DependencyService.Get<AppSettings>();
            // For non-lite builds, the first grid child is removed and row 0 is collapsed to zero
            // height.
            if (!appSettings.IsLite)
            {
                Grid.Children.RemoveAt(0);
                Grid.RowDefinitions[0].Height = 0;
            }
        }

        private void InitOptionsViewCount(int optionCount)
        {
            // Any count other than 12 removes the last three frames.
            if(optionCount == 12)
                return;
            Grid.Children.Remove(Frame9);
            Grid.Children.Remove(Frame10);
            Grid.Children.Remove(Frame11);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Also reached through AppOnSleep on iOS.
            _gameEngine?.Pause();
        }

        public void Dispose()
        {
            // Any exception is swallowed, including the one from a second call, when the engine is
            // already null.
            try
            {
                ((App) Xamarin.Forms.Application.Current).AppSleep -= AppOnSleep;
                _gameEngine.DisposeGame();
                _gameEngine = null;
            }
            catch
            {
                // ignored
            }
        }
    }
}
