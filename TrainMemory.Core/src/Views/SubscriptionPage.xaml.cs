/*
 * Lets the user buy a monthly subscription or restore an existing one through the billing service
 * resolved from DependencyService. Both buttons use the subscription product id and app id from
 * the app provider. On success they clear the lite flag in AppSettings and ask the main page to
 * reinitialize. Otherwise they show an alert titled with the page title. Localize runs in the
 * constructor and sets the OK text those alerts use.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TrainMemory.Core.Models;
using TrainMemory.Core.Services;
using TrainMemory.Core.Services.Billing;

namespace TrainMemory.Core.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SubscriptionPage : ContentPage
	{
		public SubscriptionPage ()
		{
			InitializeComponent ();
            // Runs after InitializeComponent, which creates the named elements Localize assigns
            // text to.
            Localize();
        }

        MainPage MainPage
        {
            // The as cast yields null when the application's root page is another type.
            get { return Application.Current.MainPage as MainPage; }
        }

        private string _okText;

        async void ButtonSubscribeMonthOnClicked (object sender, EventArgs e)
		{
            var appProvider = DependencyService.Get<IAppProvider>();
            var billingService = DependencyService.Get<IBillingService>();

            try
            {
                // While the billing service reports busy, a tap does nothing and shows no message.
                if (!billingService.IsBusy)
                {
                    // Awaited before subscribing, so an exception here skips the purchase and is
                    // reported by the catch below.
                    await billingService.TryAcknowledgeAll();
                    var success = await billingService.SubscribeAsync(appProvider.GetSubscriptionProductId(), appProvider.GetAppId());
                    if (success)
                    {
                        var appSettings = DependencyService.Get<AppSettings>();
                        appSettings.IsLite = false;
                        MainPage.ReInit();
                    }
                    else if (!string.IsNullOrEmpty(billingService.BillingResult))
                    {
                        await DisplayAlert(Title, billingService.BillingResult, _okText);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from acknowledging or subscribing is shown by its message.
                await DisplayAlert(Title, ex.Message, _okText);
            }
        }

        async void ButtonRestoreOnClicked(object sender, EventArgs e)
        {
            var appProvider = DependencyService.Get<IAppProvider>();
            var billingService = DependencyService.Get<IBillingService>();

            // Checks for an active subscription using the same product and app ids as subscribing.
            var success = await billingService.IsSubscriptionActive(appProvider.GetSubscriptionProductId(), appProvider.GetAppId());
            if (success)
            {
                var appSettings = DependencyService.Get<AppSettings>();
                appSettings.IsLite = false;
                MainPage.ReInit();
            }
            else
            {
                // Shown on any failure, even when BillingResult is empty.
                await DisplayAlert(Title, billingService.BillingResult, _okText);
            }
        }

        void Localize()
        {
            var localizer = DependencyService.Get<ILocalizer>();
            Title = localizer.GetString("MenuPage.SubscriptionPage");
            LabelAppName.Text = localizer.GetString("PurchasePage.LabelAppName");
            SpanAppDescription.Text = localizer.GetString("PurchasePage.SpanAppDescription");
            SpanSubscriptions.Text = localizer.GetString("SubscriptionPage.SpanSubscriptions");
            ButtonRestore.Text = localizer.GetString("SubscriptionPage.ButtonRestore");
            ButtonSubscribeMonth.Text = localizer.GetString("SubscriptionPage.ButtonSubscribeMonth");
            // Kept in a field because both button handlers use it for their alert buttons.
            _okText = localizer.GetString("FinishPage.ButtonOk");
        }
    }
}
