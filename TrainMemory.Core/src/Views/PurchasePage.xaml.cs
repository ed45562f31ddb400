/*
 * Serves a screen that translates its own texts, collapses the top grid row when the build is not
 * lite, and awards points that are saved through UserSettingsViewModel and then shown in an alert.
 * Points come either from a rewarded ad (25) or from a billing purchase (300). A third button
 * navigates to the subscription screen through the application's MainPage.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TrainMemory.Core.Services;
using TrainMemory.Core.Services.Billing;
using TrainMemory.Core.ViewModels;
using TrainMemory.Core.Models;

namespace TrainMemory.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchasePage : ContentPage
    {
        private string _scoreText;
        private string _okText;

        MainPage MainPage => Application.Current.MainPage as MainPage;

        public PurchasePage()
        {
            // Localize and RemoveAd rely on the named controls, which exist only after this call.
            InitializeComponent();

            this.Localize();
            this.RemoveAd();
        }

        private void Localize()
        {
            var localizer = DependencyService.Get<ILocalizer>();
            this.Title = localizer.GetString("PurchasePage.Title");
            this.LabelAppName.Text = localizer.GetString("PurchasePage.LabelAppName");
            this.SpanAppDescription.Text = localizer.GetString("PurchasePage.SpanAppDescription");
            this.SpanAppPurchasePro.Text = localizer.GetString("PurchasePage.SpanAppPurchasePro");
            this.ButtonPurchase.Text = localizer.GetString("PurchasePage.ButtonPurchase");
            this.ButtonPurchase300.Text = localizer.GetString("PurchasePage.ButtonPurchase300");
            this.ButtonPurchaseWithAds.Text = localizer.GetString("PurchasePage.ButtonPurchaseWithAds");
            this.ButtonSubscriptions.Text = localizer.GetString("MenuPage.SubscriptionPage");

            // Kept for alerts shown later; the score text becomes a prefix for the running total.
            this._scoreText = localizer.GetString("FinishPage.LabelOverallScore");
            this._okText = localizer.GetString("FinishPage.ButtonOk");
        }

        private async Task AddScores(int scores)
        {
            var userSettings = new UserSettingsViewModel();
            // A negative stored score counts as unset, so the reward replaces it: -1 plus 25 gives
            // 25, while 10 plus 25 gives 35.
            userSettings.Score = userSettings.Score < 0 ? scores : userSettings.Score + scores;
            userSettings.Save();
            await this.DisplayAlert(this.Title, this._scoreText + userSettings.Score.ToString(), this._okText);
        }

        private void ButtonPurchaseWithAdsOnClicked(object sender, EventArgs e)
        {
            var adRewarded = DependencyService.Get<IAdRewarded>();
            // The points are added only when the ad service invokes this callback, not when the
            // button is clicked.
            adRewarded.ShowAd(async () => await this.AddScores(25));
        }

        private async void ButtonSubscriptionsOnClicked(object sender, EventArgs e)
        {
            await this.MainPage.NavigateToPage(new NavigationPage(new SubscriptionPage()));
        }

        private async void ButtonPurchase300OnClicked(object sender, EventArgs e)
        {
            var appProvider = DependencyService.Get<IAppProvider>();
            var billingService = DependencyService.Get<IBillingService>();
            try
            {
                // A busy billing service makes the click do nothing, with no message shown.
                if (!billingService.IsBusy)
                {
                    // Awaited first, so PurchaseAsync starts only after it completes; any
                    // exception it throws skips the purchase and goes to the catch alert.
                    await billingService.TryConsumeAll();

                    var result = await billingService.PurchaseAsync(appProvider.GetPurchaseProductId(), appProvider.GetAppId());
                    if (result)
                    {
                        await this.AddScores(300);
                    }
                    else
                    {
                        // A failed purchase gives an alert only when the service supplied a
                        // reason.
                        if (!string.IsNullOrEmpty(billingService.BillingResult))
                        {
                            await this.DisplayAlert(this.Title, billingService.BillingResult, this._okText);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                await this.DisplayAlert(this.Title, ex.Message, this._okText);
            }
        }

        private void RemoveAd()
        {
            var appSetting = DependencyService.Get<AppSettings>();
            if (!appSetting.IsLite)
            {
                // Removing the child alone leaves its row's space, so the next line sets the row
                // height to zero.
                this.Grid.Children.RemoveAt(0);
                this.Grid.RowDefinitions[0].Height = 0;
            }
        }
    }
}
