/*
 * Checks the flyout menu. Every entry must open its page. In the lite edition an interstitial ad
 * shows on every third navigation and a review prompt comes in between; answering the prompt opens
 * the store page, and a subscription removes the ads.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.BillingClient.Api;
using Android.Gms.Ads;
using TrainMemory.Core.Views;
using Xunit;

namespace TrainMemory.Tests
{
    public class MenuTests : DeviceTest
    {
        [Fact]
        public Task EveryMenuEntryOpensItsPage() => OnMain(async () =>
        {
            Launch();
            Assert.Equal("Menu", MainPage.Flyout.Title);
            // Each tuple holds a menu id, the page type and the entry title. Titles are compared
            // after sorting, so menu order does not matter here.
            var pages = new[]
            {
                ("PurchasePage", typeof(PurchasePage), "Get scores"), ("SubscriptionPage", typeof(SubscriptionPage), "Subscription"),
                ("StatisticsPage", typeof(StatisticsPage), "Statistics"), ("RulesPage", typeof(RulesPage), "Rules"),
                ("AboutPage", typeof(AboutPage), "About"), ("StartPage", typeof(StartPage), "Games")
            };
            Assert.Equal(pages.Select(p => p.Item3).OrderBy(t => t), MenuIds().Select(item => item.Title).OrderBy(t => t));

            foreach (var (id, type, _) in pages)
            {
                ChooseMenu(id);
                // Until allows for a page switch that does not happen at once.
                await Until(() => Screen.GetType() == type);
            }
        });

        [Fact]
        public Task InterstitialShowsOnEveryThirdNavigationAndReviewPromptBetween() => OnMain(() =>
        {
            Launch();
            // Alerts are answered with accept, so the review prompt opens the store page and marks
            // the app as rated.
            Activity.AlertAnswer = true;
            var pages = new[] { "StatisticsPage", "RulesPage", "AboutPage", "StatisticsPage", "RulesPage", "AboutPage", "StatisticsPage" };
            var ads = new int[pages.Length];
            for (var i = 0; i < pages.Length; i++)
            {
                ChooseMenu(pages[i]);
                ads[i] = MobileAds.ShownAdUnits.Count;
            }

            // The ad count after each of seven navigations rises on the 1st, 4th and 7th, giving
            // 1,1,1,2,2,2,3. Only one prompt shows, because once accepted the app is rated.
            Assert.Equal(new[] { 1, 1, 1, 2, 2, 2, 3 }, ads);
            Assert.All(MobileAds.ShownAdUnits, unit => Assert.Equal("ca-app-pub-3940256099942544/1033173712", unit));
            Assert.Equal("Memory Games: If you like the application please add a positive review", Activity.Alerts.Single());
            Assert.Equal("market://details?id=com.trainmemory.games", Device.StartedActivities.Single().Data.ToString());
            Assert.True(Settings.IsRated);
        });

        [Fact]
        public Task ReviewPromptReturnsAfterLater() => OnMain(() =>
        {
            Launch();
            foreach (var page in new[] { "StatisticsPage", "RulesPage", "AboutPage", "StatisticsPage", "RulesPage", "AboutPage" })
                ChooseMenu(page);

            // With AlertAnswer left null the prompt is cancelled, so it comes back: two alerts in
            // six navigations, no store page opened, and the app still not rated.
            Assert.Equal(2, Activity.Alerts.Count);
            Assert.Empty(Device.StartedActivities);
            Assert.False(Settings.IsRated);
        });

        [Fact]
        public Task FullEditionShowsNoInterstitial() => OnMain(() =>
        {
            // The subscription is in the store before launch, so the app starts as the full
            // edition.
            BillingClient.AddActiveSubscription("subscription_month");
            Launch();
            foreach (var page in new[] { "StatisticsPage", "RulesPage", "AboutPage", "StatisticsPage" })
                ChooseMenu(page);

            Assert.Empty(MobileAds.ShownAdUnits);
        });
    }
}
