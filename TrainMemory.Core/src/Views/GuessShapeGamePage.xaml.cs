/*
 * Runs a shape-guessing game page. The constructor hides unused option frames, localizes the
 * labels, drops the ad row when the build is not lite, and creates the engine, whose first step
 * view model becomes the BindingContext. Option taps become an index into the current step's
 * Options and reach the engine only while the step is in progress. The navigation button starts,
 * pauses or advances the engine, and once the game is completed it opens the finish page with the
 * score. On iOS an app sleep pauses the game the same way leaving the page does.
 */
using System;
using System.Threading.Tasks;
using TrainMemory.Core.Game;
using TrainMemory.Core.Services;
using TrainMemory.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AppSettings = TrainMemory.Core.Models.AppSettings;

namespace TrainMemory.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GuessShapeGamePage : ContentPage, IDisposable
    {
        private MainPage MainPage => Application.Current.MainPage as MainPage;

        /// <summary>
        /// Set at construction, so the navigation button also ignores clicks in the first 600 ms
        /// after the page is created.
        /// </summary>
        private DateTime _lastClickTime = DateTime.Now;
        private CountShapesGameEngine _gameEngine;

        public GuessShapeGamePage(OptionGameType type, int optionCount = 9)
        {
            InitializeComponent();

            // The layout defines twelve frames. Any count other than 12 removes Frame9–Frame11, so
            // the default of 9 leaves Frame0–Frame8.
            InitOptionsViewCount(optionCount);
            Localize(type);
            RemoveAd();

            _gameEngine = new CountShapesGameEngine(type, optionCount, 10);

            var viewModel = _gameEngine.InitGame();
            BindingContext = viewModel;

            HandleIosDisappearing();
        }

        private void HandleIosDisappearing()
        {
            if (Device.RuntimePlatform != Device.iOS)
            {
                return;
            }

            ((App)Application.Current).AppSleep += AppOnSleep;
        }

        private void AppOnSleep(object sender, EventArgs e)
        {
            // Routes app sleep through the override, so the engine pauses just as it does when the
            // page disappears.
            OnDisappearing();
        }

        private async Task ShowFinishPage()
        {
            var currentStep = BindingContext as GuessStepViewModel;
            await MainPage.NavigateToPage(new NavigationPage(new FinishPage(currentStep.Score)));
        }

        private void OptionOnTapped(object sender, EventArgs e)
        {
            var currentStep = BindingContext as GuessStepViewModel;

            // Taps during the Default, Paused or Finished states are ignored, so answers count
            // only while a step is running.
            if (currentStep.State != StepState.InProgress)
            {
                return;
            }

            var clickedFrame = sender as Frame;
            var selectedOption = 0;

            if (clickedFrame == Frame0) selectedOption = 0;
            if (clickedFrame == Frame1) selectedOption = 1;
            if (clickedFrame == Frame2) selectedOption = 2;
            if (clickedFrame == Frame3) selectedOption = 3;
            if (clickedFrame == Frame4) selectedOption = 4;
            if (clickedFrame == Frame5) selectedOption = 5;
            if (clickedFrame == Frame6) selectedOption = 6;
            if (clickedFrame == Frame7) selectedOption = 7;
            if (clickedFrame == Frame8) selectedOption = 8;
            if (clickedFrame == Frame9) selectedOption = 9;
            if (clickedFrame == Frame10) selectedOption = 10;
            if (clickedFrame == Frame11) selectedOption = 11;

            // The frame's number is its position in Options. For example, tapping Frame4 submits
            // Options[4].
            _gameEngine.HandleStep(currentStep.Options[selectedOption]);
        }

        private async void ButtonNavigationOnClicked(object sender, EventArgs e)
        {
            // Debounce: after a click at time t, a click at t+500 ms returns here, while a click
            // at t+700 ms is handled.
            if (_lastClickTime.AddMilliseconds(600) >= DateTime.Now)
            {
                return;
            }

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
                    // The next step's view model replaces BindingContext, so the bindings and
                    // later reads of State use the new step.
                    BindingContext = _gameEngine.GoToNextStep();
                    break;
            }

            // Checked after every accepted click, whichever branch ran, before the finish page is
            // shown.
            if (_gameEngine.IsGameCompleted())
            {
                _gameEngine.DisposeGame();
                await ShowFinishPage();
            }
        }

        private void Localize(OptionGameType type)
        {
            var localizer = DependencyService.Get<ILocalizer>();

            Title = localizer.GetString("GuessShapeGamePage.Title");
            LabelScoreDescription.Text = localizer.GetString("GuessWordGamePage.LabelScoreDescription");
        }

        private void RemoveAd()
        {
            var appSettings = DependencyService.Get<AppSettings>();

            if (!appSettings.IsLite)
            {
                // Treats the first child of Grid as the ad. Setting row 0's height to 0 also
                // collapses the space it took.
                Grid.Children.RemoveAt(0);
                Grid.RowDefinitions[0].Height = 0;
            }
        }

        private void InitOptionsViewCount(int optionCount)
        {
            if (optionCount == 12)
            {
                return;
            }

            Grid.Children.Remove(Frame9);
            Grid.Children.Remove(Frame10);
            Grid.Children.Remove(Frame11);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // The null check covers the case where Dispose has already cleared the engine.
            _gameEngine?.Pause();
        }

        public void Dispose()
        {
            // Any exception from unsubscribing or disposing is swallowed.
            try
            {
                ((App)Application.Current).AppSleep -= AppOnSleep;

                _gameEngine.DisposeGame();
                _gameEngine = null;
            }
            catch
            {
                // dispose error
            }
        }
    }
}
