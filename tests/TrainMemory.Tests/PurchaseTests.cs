/*
 * Covers the ways to get scores or the full edition. Rewarded ads add 25, a bought pack adds 300,
 * a cancelled flow adds nothing, and a monthly subscription or restoring an active one removes ads
 * and the purchase entries. The test billing client completes a purchase flow only after
 * CompleteNextPurchaseFlow, and since purchases finish asynchronously the tests wait with Until
 * before they assert.
 */
using System.Linq;
using System.Threading.Tasks;
using Android.BillingClient.Api;
using Android.Gms.Ads;
using TrainMemory.Core.Models;
using TrainMemory.Core.Services.Billing;
using TrainMemory.Core.Views;
using Xamarin.Forms;
using Xunit;

namespace TrainMemory.Tests
{
    public class PurchaseTests : DeviceTest
    {
        [Fact]
        public Task RewardedAdsAddTwentyFiveScores() => OnMain(() =>
        {
            Launch();
            // The rewarded ad adds 25, and the alert title is taken from the page on screen.
            Tap("ShowAdsImage");
            Assert.Equal("Memory games: Your overall score: 25", Activity.Alerts.Last());

            ChooseMenu("PurchasePage");
            Assert.Equal(new[] { "ca-app-pub-3940256099942544/6300978111", "ca-app-pub-3940256099942544/6300978111" }, MobileAds.LoadedBannerUnits);
            Tap("ButtonPurchaseWithAds");

            // The second rewarded ad takes the saved score from 25 to 50.
            Assert.Equal("Get scores: Your overall score: 50", Activity.Alerts.Last());
            Assert.Equal(50, Settings.Score);
            Assert.Equal(new[] { "ca-app-pub-3940256099942544/5224354917", "ca-app-pub-3940256099942544/5224354917" }, MobileAds.ShownAdUnits);
        });

        [Fact]
        public Task BuyingScoresAddsThreeHundredEachTime() => OnMain(async () =>
        {
            Launch();
            ChooseMenu("PurchasePage");

            // The purchase finishes asynchronously, so each Until waits for both the new score
            // (300, then 600) and one more alert.
            BillingClient.CompleteNextPurchaseFlow();
            Tap("ButtonPurchase300");
            await Until(() => Settings.Score == 300 && Activity.Alerts.Count == 1);
            BillingClient.CompleteNextPurchaseFlow();
            Tap("ButtonPurchase300");
            await Until(() => Settings.Score == 600 && Activity.Alerts.Count == 2);

            Assert.Equal("Get scores: Your overall score: 600", Activity.Alerts.Last());
        });

        [Fact]
        public Task CancelledPurchaseAddsNothingAndShowsNoAlert() => OnMain(async () =>
        {
            Launch();
            ChooseMenu("PurchasePage");

            // No completion is queued, so this flow ends with no purchase.
            Tap("ButtonPurchase300");
            await Until(() => !DependencyService.Get<IBillingService>().IsBusy);
            // The extra 200 ms after the service is no longer busy gives any late alert time to
            // appear before the test checks that there is none.
            await Task.Delay(200);

            Assert.Equal(0, Settings.Score);
            Assert.Empty(Activity.Alerts);
        });

        [Fact]
        public Task SubscribingGivesTheFullEdition() => OnMain(async () =>
        {
            Launch();
            ChooseMenu("SubscriptionPage");

            BillingClient.CompleteNextPurchaseFlow();
            Tap("ButtonSubscribeMonth");
            // Subscribing turns off IsLite, and the app then returns to the start page with no ad
            // views.
            await Until(() => !DependencyService.Get<AppSettings>().IsLite);

            await Until(() => Screen is StartPage && !All<AdMobView>(Screen).Any());
            Assert.DoesNotContain(ReadScreen(), line => line.EndsWith("0)]"));
            // The full edition's menu drops the purchase and subscription entries, and the order
            // is checked here.
            Assert.Equal(new[] { "StartPage", "StatisticsPage", "RulesPage", "AboutPage" }, MenuIds().Select(item => item.Id));
            ChooseMenu("StatisticsPage");
            Assert.Empty(All<AdMobView>(Screen));
            // After subscribing no new banner is loaded, so the count stays at two.
            Assert.Equal(2, MobileAds.LoadedBannerUnits.Count);
        });

        [Fact]
        public Task RestoreFindsAnActiveSubscriptionOrSaysThereIsNone() => OnMain(async () =>
        {
            Launch();
            ChooseMenu("SubscriptionPage");

            // With nothing active, restore only reports it. After a subscription is added, the
            // same tap turns on the full edition.
            Tap("ButtonRestore");
            await Until(() => Activity.Alerts.Count == 1);
            Assert.Equal("Subscription: No active subscriptions", Activity.Alerts.Single());

            BillingClient.AddActiveSubscription("subscription_month");
            Tap("ButtonRestore");
            await Until(() => !DependencyService.Get<AppSettings>().IsLite);
            await Until(() => Screen is StartPage && !All<AdMobView>(Screen).Any());
        });

        [Fact]
        public Task StoreButtonsOpenTheAppAndProPages() => OnMain(() =>
        {
            Launch();
            ChooseMenu("AboutPage");
            Tap("ButtonAddComment");
            ChooseMenu("PurchasePage");
            Tap("ButtonPurchase");

            // Store pages open in tap order: the app's own page from About, then the pro page from
            // Purchase.
            Assert.Equal(new[] { "market://details?id=com.trainmemory.games", "market://details?id=com.trainmemory.games.pro" },
                Device.StartedActivities.Select(intent => intent.Data.ToString()));
        });
    }
}
