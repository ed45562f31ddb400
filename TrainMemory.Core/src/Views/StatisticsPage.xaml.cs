/*
 * Shows the user's answer statistics. The constructor builds the XAML, fills every label and
 * button from the localizer, and, when the app is not the lite build, removes the first child of
 * MainStack. Each time the page appears it binds a new UserSettingsViewModel. The clear button
 * saves zeroed counters, and OK returns to the start page through the app's MainPage.
 */
using TrainMemory.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TrainMemory.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StatisticsPage : ContentPage
    {
        /// <summary>
        /// This is null when the app's main page is not a MainPage.
        /// </summary>
        MainPage MainPage => Application.Current.MainPage as MainPage;
        public StatisticsPage()
        {
            InitializeComponent();

            // This must run after InitializeComponent, because the named labels and buttons only
            // exist once the XAML is loaded.
            Localize();

            RemoveAd();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // A new view model is bound on every appearance, so it replaces the one the clear
            // button bound.
            BindingContext = new UserSettingsViewModel();
        }

        async void ButtonOnClicked(object sender, System.EventArgs e)
        {
            await MainPage.NavigateToPage("StartPage");
        }

        void ButtonClearOnClicked(object sender, System.EventArgs e)
        {
            var userSettings = new UserSettingsViewModel
            {
                AnswersCount = 0,
                CorrectAnswers = 0,
                IncorrectAnswers = 0,
                Score = 0,
                OverallTime = 0
            };
            // The zeroed values are saved before they are bound, so the cleared statistics are
            // stored and not only shown.
            userSettings.Save();
            BindingContext = userSettings;
        }

        void Localize()
        {
            var localizer = DependencyService.Get<Services.ILocalizer>();

            Title = localizer.GetString("StatisticsPage.Title");
            LabelScore.Text = localizer.GetString("StatisticsPage.LabelScore");
            LabelAccuracy.Text = localizer.GetString("StatisticsPage.LabelAccuracy");
            LabelAllAnswers.Text = localizer.GetString("StatisticsPage.LabelAllAnswers");
            LabelCorrectAnswers.Text = localizer.GetString("StatisticsPage.LabelCorrectAnswers");
            LabelIncorrectAnswers.Text = localizer.GetString("StatisticsPage.LabelIncorrectAnswers");
            LabelTime.Text = localizer.GetString("StatisticsPage.LabelTime");
            ButtonOk.Text = localizer.GetString("StatisticsPage.ButtonOk");
            ButtonClear.Text = localizer.GetString("StatisticsPage.ButtonClear");
        }

        void RemoveAd()
        {
            var appSettings = DependencyService.Get<Models.AppSettings>();
            if (!appSettings.IsLite)
            {
                // The element at index 0 of MainStack is dropped, so the XAML must keep the
                // removable element first.
                MainStack.Children.RemoveAt(0);
            }
        }
    }
}
