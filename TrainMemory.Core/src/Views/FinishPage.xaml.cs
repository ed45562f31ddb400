/*
 * Shows the end-of-game screen. The constructor loads the XAML, binds a FinishViewModel holding
 * the passed game score and the stored overall score, sets localized texts, and removes the ad
 * view in non-lite builds. The OK button returns to the start page through the app's MainPage.
 */
using System;
using TrainMemory.Core.Models;
using TrainMemory.Core.Services;
using TrainMemory.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TrainMemory.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FinishPage : ContentPage
    {
	    /// <summary>
	    /// Read anew on each access, so it follows any later change of
	    /// Application.Current.MainPage.
	    /// </summary>
	    MainPage MainPage => Application.Current.MainPage as MainPage;

		public FinishPage(int gameScore)
		{
			// Must run first, because Localize and RemoveAd use the named elements it creates.
			InitializeComponent();

            InitViewModel(gameScore);

            Localize();

            RemoveAd();
		}

        void InitViewModel(int gameScore)
        {
            var userSettingsViewModel = new UserSettingsViewModel();

            // The overall score is read from a new UserSettingsViewModel, not passed in by the
            // caller.
            var viewModel = new FinishViewModel()
            { 
                GameScore = gameScore, 
                OverallScore = userSettingsViewModel.Score 
            };

            BindingContext = viewModel;
        }

        async void ButtonOnClicked(object sender, EventArgs e)
        {
            await MainPage.NavigateToPage(nameof(StartPage));
        }

        void Localize()
        {
            var localizer = DependencyService.Get<ILocalizer>();
            
            Title = localizer.GetString("FinishPage.Title");

            ButtonOk.Text = localizer.GetString("FinishPage.ButtonOk");
            LabelGameScore.Text = localizer.GetString("FinishPage.LabelGameScore");
            LabelOverallScore.Text = localizer.GetString("FinishPage.LabelOverallScore");
            LabelPlayMore.Text = localizer.GetString("FinishPage.LabelPlayMore");
            LabelResult.Text = localizer.GetString("FinishPage.LabelResult");
        }

        void RemoveAd()
        {
            var appSettings = DependencyService.Get<AppSettings>();
            // RemoveAt(0) relies on the ad view being the first child of MainStack, so reordering
            // the XAML would remove a different element.
            if (!appSettings.IsLite)
            {
                // Removes AdView.
                MainStack.Children.RemoveAt(0);
            }
        }
    }
}
