/*
 * Runs one guessing game on a single page, driven by a GuessOptionGameEngine created for the
 * chosen game type. The engine's InitGame result becomes the binding context. One navigation
 * button moves the current step through start, pause, resume and next step. Taps on the nine
 * frames send the matching option to the engine while a step is in progress. When the engine
 * reports completion, the game is disposed and a finish page shows the score; leaving the page
 * pauses the engine.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TrainMemory.Core.Game;
using TrainMemory.Core.Models;
using TrainMemory.Core.Services;
using TrainMemory.Core.ViewModels;

namespace TrainMemory.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GuessPictureGamePage : ContentPage, IDisposable
    {
        GuessOptionGameEngine _gameEngine;
        private MainPage MainPage => Application.Current.MainPage as MainPage;

        /// <summary>
        /// Set to construction time, so a navigation click within 600 ms of opening the page is
        /// also dropped.
        /// </summary>
        private DateTime _lastClickTime = DateTime.Now;

        public GuessPictureGamePage(TrainMemory.Core.Game.OptionGameType type)
        {
            InitializeComponent();
            Localize(type);
            RemoveAd();

            // Only the color game shows this strip; every other type collapses it to zero height.
            FrameColor.HeightRequest = type == OptionGameType.Color ? 10 : 0;
            _gameEngine = new GuessOptionGameEngine(type, 9, 5);
            var vm = _gameEngine.InitGame();
            BindingContext = vm;
            HandleIosDisappearing();
        }

        private void HandleIosDisappearing()
        {
            // Only iOS subscribes, so there app sleep also pauses the game through OnDisappearing;
            // Dispose removes the handler.
            if (Device.RuntimePlatform == Device.iOS)
                ((App)Application.Current).AppSleep += AppOnSleep;
        }

        private void AppOnSleep(object sender, EventArgs e) { OnDisappearing(); }

        private async Task ShowFinishPage()
        {
            var currentStep = BindingContext as GuessStepViewModel;
            await MainPage.NavigateToPage(new NavigationPage(new FinishPage(currentStep.Score)));
        }

        #region action

        private async void ButtonNavigationOnClicked(object sender, EventArgs e)
        {
            // Clicks at 0 ms and 400 ms run once, since the second falls inside the 600 ms window;
            // the timestamp moves only for accepted clicks.
            if (_lastClickTime.AddMilliseconds(600) >= DateTime.Now) return;
            _lastClickTime = DateTime.Now;

            var currentStep = BindingContext as GuessStepViewModel;

            // A null view model or an unmatched state does nothing here, but the completion check
            // below still runs.
            switch (currentStep?.State)
            {
                case StepState.Default:
                    _gameEngine.Start();
                    break;
                case StepState.InProgress:
                    _gameEngine.Pause();
                    break;
                case StepState.Paused:
                    _gameEngine.Start();
                    break;
                case StepState.Finished:
                    // A finished step is replaced by the next step's view model, which rebinds the
                    // page.
                    BindingContext = _gameEngine.GoToNextStep();
                    break;
            }

            if (_gameEngine != null && _gameEngine.IsGameCompleted())
            {
                _gameEngine.DisposeGame();
                await ShowFinishPage();
            }
        }

        private void ImageOnTapped(object sender, EventArgs e)
        {
            var vm = BindingContext as GuessStepViewModel;
            // Taps while not started, paused or finished are ignored.
            if (vm.State != StepState.InProgress)
                return;
            var image = sender as Frame;
            // A sender that is none of the nine frames keeps index 0 and answers with the first
            // option.
            var index = 0;
            if (image == Frame0) index = 0;
            if (image == Frame1) index = 1;
            if (image == Frame2) index = 2;
            if (image == Frame3) index = 3;
            if (image == Frame4) index = 4;
            if (image == Frame5) index = 5;
            if (image == Frame6) index = 6;
            if (image == Frame7) index = 7;
            if (image == Frame8) index = 8;

            // Options must be ordered so that positions 0 to 8 match Frame0 to Frame8.
            _gameEngine.HandleStep(vm.Options[index]);
        }

        #endregion

        private void Localize(OptionGameType type)
        {
            var localize = DependencyService.Get<ILocalizer>();
            if (type == OptionGameType.Picture)
                Title = localize.GetString(nameof(GuessPictureGamePage)+".PictureTitle");
            else if (type == OptionGameType.Color)
                Title = localize.GetString(nameof(GuessPictureGamePage) + ".ColorTitle");
            else
                Title = localize.GetString(nameof(GuessPictureGamePage) + ".PairTitle");
            LabelScoreDescription.Text = localize.GetString(nameof(GuessPictureGamePage) + ".LabelScoreDescription");
        }



        private void RemoveAd()
        {
            var settings = DependencyService.Get<AppSettings>();
            // When IsLite is false, the first grid child is removed and row 0 collapses.
            if (!settings.IsLite)
            {
                Grid.Children.RemoveAt(0);
                Grid.RowDefinitions[0].Height = 0;
            }
        }

        #region Overrides of Element

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Null-conditional because Dispose sets the engine to null.
            _gameEngine?.Pause();
        }

        #endregion

        public void Dispose()
        {
            // Exceptions are swallowed, so a second Dispose, where the engine is already null,
            // ends quietly after the unsubscribe.
            try
            {
                ((App)Application.Current).AppSleep -= AppOnSleep;
                _gameEngine.DisposeGame();
                _gameEngine = null;
            }
            catch
            {
            }
        }
    }
}
