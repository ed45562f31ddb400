/*
 * Start page of the app: it sets localized texts, opens a game page for each game button, and
 * offers statistics, purchase, share and rewarded-ad actions. In the lite build, six game buttons
 * are tied to score thresholds. A locked button gets the disabled style and its threshold appended
 * to its text, and tapping it opens the purchase page instead of the game. The score is read and
 * written through a fresh UserSettingsViewModel each time, so every check sees the latest saved
 * value.
 */
using System;
using System.Collections.Generic;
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
    public partial class StartPage : ContentPage
    {
        /// <summary>
        /// Set by Localize and used to build the alert text in AddScores.
        /// </summary>
        string _scoreText;
        string _okText;

        /// <summary>
        /// Score a lite user needs to unlock each game button. DisableGameButton indexes this
        /// dictionary directly, so only buttons listed here may be passed to it.
        /// DisabledButtonClicked checks ContainsKey, so the picture, shape and number buttons are
        /// never locked.
        /// </summary>
        Dictionary<Button, int> _buttonsScore;

        /// <summary>
        /// This is null when the application's main page is not a MainPage.
        /// </summary>
        MainPage MainPage => Application.Current.MainPage as MainPage;

        public StartPage()
        {
            InitializeComponent();
            // Must run before anything reads _buttonsScore.
            InitButtonsScore();
            Localize();
            RemoveAd();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, so buttons unlock as soon as the score saved elsewhere
            // reaches their threshold.
            DisableGames();

            BindingContext = new UserSettingsViewModel();
        }

        void InitButtonsScore()
        {
            _buttonsScore = new Dictionary<Button, int>
            {
                { ButtonMemorizeWord, 50 },
                { ButtonFindPairs, 100 },
                { ButtonMemorizeDecimal, 200 },
                { ButtonMemorizeColor, 300 },
                { ButtonMemorizeMix, 400 },
                { ButtonMemorizePartShape, 500 },
            };
        }

        void DisableGames()
        {
            if (!DependencyService.Get<AppSettings>().IsLite)
                return;

            // Resets the button texts first. Without this, each appearance would append another
            // threshold suffix, giving texts like "X (50) (50)".
            Localize();
            DisableGameButton(ButtonMemorizeWord);
            DisableGameButton(ButtonFindPairs);
            DisableGameButton(ButtonMemorizeDecimal);
            DisableGameButton(ButtonMemorizeColor);
            DisableGameButton(ButtonMemorizeMix);
            DisableGameButton(ButtonMemorizePartShape);
        }

        void DisableGameButton(Button button)
        {
            if (!DependencyService.Get<AppSettings>().IsLite)
                return;

            var disabledStyle = (Style)Application.Current.Resources["DisabledButton"];
            var userSettings = new UserSettingsViewModel();

            // Both lines compare the same score to the same threshold. For example, with score
            // 120, the word (50) and pairs (100) buttons keep a null style and their text, while
            // the decimal button gets the disabled style and the text "... (200)". A null style
            // falls back to the default button style.
            button.Style = (userSettings.Score >= _buttonsScore[button]) ? null : disabledStyle;
            button.Text = (userSettings.Score >= _buttonsScore[button]) ? button.Text : button.Text + $" ({_buttonsScore[button]})";
        }

        async Task<bool> DisabledButtonClicked(Button button)
        {
            if (!DependencyService.Get<AppSettings>().IsLite)
                return false;

            var userSettings = new UserSettingsViewModel();

            // Uses the same rule as DisableGameButton: score below threshold means locked.
            if (_buttonsScore.ContainsKey(button) && userSettings.Score < _buttonsScore[button])
            {
                await MainPage.NavigateToPage(new NavigationPage(new PurchasePage()));
                return true;
            }

            return false;
        }

        async void ButtonGuessOnClicked(object sender, EventArgs e)
        {
            var button = sender as Button;

            // A locked button leads to the purchase page, and no game starts.
            if (await DisabledButtonClicked(button))
                return;

            // Stays null if the sender matches none of the buttons below, and then nothing is
            // opened.
            ContentPage page = null;

            if (button == ButtonMemorizePicture)
                page = new GuessPictureGamePage(OptionGameType.Picture);

            if (button == ButtonMemorizeShape)
                page = new GuessShapeGamePage(OptionGameType.Shape, 12);

            if (button == ButtonMemorizePartShape)
                page = new GuessOnlyPictureGamePage(OptionGameType.PartShape);

            if (button == ButtonMemorizeColor)
                page = new GuessPictureGamePage(OptionGameType.Color);

            if (button == ButtonMemorizeWord)
                page = new GuessWordGamePage(OptionGameType.Word, 9);

            if (button == ButtonMemorizeNumber)
                page = new GuessWordGamePage(OptionGameType.Number, 9);

            if (button == ButtonFindPairs)
                page = new GuessPictureGamePage(OptionGameType.Pair);

            if (button == ButtonMemorizeDecimal)
                page = new GuessWordGamePage(OptionGameType.Decimal, 9);

            if (button == ButtonMemorizeMix)
                page = new GuessWordGamePage(OptionGameType.Mix, 12);

            if (page != null)
                await MainPage.NavigateToPage(new NavigationPage(page));
        }

        async void StatisticsToolBarItemOnClicked(object sender, EventArgs e)
        {
            await MainPage.NavigateToPage(new NavigationPage(new StatisticsPage()));
        }

        async void CartButtonOnClicked(object sender, EventArgs e)
        {
            await MainPage.NavigateToPage(new NavigationPage(new PurchasePage()));
        }

        void AdsButtonOnClicked(object sender, EventArgs e)
        {
            // AddScores runs from the callback that the ad service is given, so the reward of 25
            // is added only when the service calls it.
            DependencyService.Get<IAdRewarded>().ShowAd(async () => await AddScores(25));
        }

        async Task AddScores(int scores)
        {
            var userSettings = new UserSettingsViewModel();

            // A negative stored score is treated as zero. For example, -10 plus 25 gives 25, and
            // 40 plus 25 gives 65. The value is saved before the alert is shown.
            userSettings.Score = userSettings.Score < 0 ? scores : userSettings.Score + scores;
            userSettings.Save();

            // The alert uses the page Title set by Localize and shows the new total.
            await DisplayAlert(Title, _scoreText + userSettings.Score.ToString(), _okText);
        }

        async void ShareToolBarItemOnClicked(object sender, EventArgs e)
        {
            var localizer = DependencyService.Get<ILocalizer>();
            string appName = localizer.GetString("AboutPage.LabelAppName");

            var appProvider = DependencyService.Get<IAppProvider>();

            // Shares the app link obtained from IAppProvider, with the localized app name as the
            // title.
            await Xamarin.Essentials.Share.RequestAsync(new Xamarin.Essentials.ShareTextRequest
            {
                Uri = appProvider.GetAppUri(),
                Title = appName
            });
        }

        void Localize()
        {
            var localizer = DependencyService.Get<ILocalizer>();

            Title = localizer.GetString("StartPage.Title");

            LabelYourScore.Text = localizer.GetString("StartPage.LabelYourScore");

            ButtonMemorizePicture.Text = localizer.GetString("StartPage.ButtonMemorizePicture");
            ButtonMemorizeWord.Text = localizer.GetString("StartPage.ButtonMemorizeWord");
            ButtonMemorizeNumber.Text = localizer.GetString("StartPage.ButtonMemorizeNumber");
            ButtonFindPairs.Text = localizer.GetString("StartPage.ButtonFindPairs");
            ButtonMemorizeDecimal.Text = localizer.GetString("StartPage.ButtonMemorizeDecimal");
            ButtonMemorizeMix.Text = localizer.GetString("StartPage.ButtonMemorizeMix");
            ButtonMemorizeColor.Text = localizer.GetString("StartPage.ButtonMemorizeColor");
            ButtonMemorizeShape.Text = localizer.GetString("StartPage.ButtonMemorizeShape");
            ButtonMemorizePartShape.Text = localizer.GetString("StartPage.ButtonMemorizePartShape");

            // These keys come from the finish page's strings, and the texts are reused for the
            // reward alert.
            _scoreText = localizer.GetString("FinishPage.LabelOverallScore");
            _okText = localizer.GetString("FinishPage.ButtonOk");
        }

        void RemoveAd()
        {
            // In the full build, the cart image, the ad image and the 25-points label are hidden.
            // The first child of MainGrid is also removed and row 0 is collapsed. This runs once,
            // from the constructor.
            if (!DependencyService.Get<AppSettings>().IsLite)
            {
                CartImage.IsVisible = false;
                ShowAdsImage.IsVisible = false;
                Label25.IsVisible = false;
                MainGrid.Children.RemoveAt(0);
                MainGrid.RowDefinitions[0].Height = 0;
            }
        }
    }
}
