/*
 * Runs the app's start page through xUnit tests, each on the main thread via OnMain. Each test
 * calls Launch after any billing setup, then reads the screen as text lines, taps named elements
 * or toolbar items, and awaits page changes with Until. Score and subscription state decide which
 * games open and whether ads show.
 */
using System.Linq;
using System.Threading.Tasks;
using Android.BillingClient.Api;
using TrainMemory.Core.Models;
using TrainMemory.Core.Views;
using Xamarin.Forms;
using Xunit;

namespace TrainMemory.Tests
{
    public class StartTests : DeviceTest
    {
        [Fact]
        public Task LauncherShowsStartPageWithScoreAndLockedGames() => OnMain(() =>
        {
            Launch();

            Assert.Equal(new[]
            {
                "== Memory games ==", "[Share]", "[Statistics]", "Your score:", "0", "(+25)",
                "[Memorize pictures]", "[Memorize numbers]", "[Memorize shapes]", "[Memorize words (50)]",
                "[Find pairs (100)]", "[Memorize decimals (200)]", "[Memorize colors (300)]",
                "[Memorize mix (400)]", "[Memorize picture places (500)]"
            }, ReadScreen());
            Assert.IsType<FlyoutPage>(MainPage, exactMatch: false);
            Assert.Single(All<AdMobView>(Screen));
        });

        [Fact]
        public Task LockedGameOpensPurchasePageAndOpenGameStarts() => OnMain(async () =>
        {
            Launch();
            // 99 lies between the 50 on the words game and the 100 on find pairs, so the first tap
            // must open the purchase page and the second must start the game.
            SetScore(99);

            Tap("ButtonFindPairs");
            await Until(() => Screen is PurchasePage);

            ChooseMenu("StartPage");
            Tap("ButtonMemorizeWord");
            await Until(() => Screen is GuessWordGamePage);
        });

        [Fact]
        public Task ToolbarSharesTheStoreLinkAndOpensStatisticsAndCart() => OnMain(async () =>
        {
            Launch();

            TapToolbar("Share");
            var request = Xamarin.Essentials.Share.Requests.Single();
            Assert.Equal("http://play.google.com/store/apps/details?id=com.trainmemory.games", request.Uri);
            Assert.Equal("Memory Games", request.Title);

            TapToolbar("Statistics");
            await Until(() => Screen is StatisticsPage);
            ChooseMenu("StartPage");
            Tap("CartImage");
            await Until(() => Screen is PurchasePage);
        });

        [Fact]
        public Task ProgressIsKeptBetweenStarts() => OnMain(() =>
        {
            Launch();
            // This tap raises the score from 0 to 25, matching the "(+25)" label.
            Tap("ShowAdsImage");
            Assert.Equal(25, Settings.Score);

            // The score must survive the restart.
            Restart();

            Assert.Contains("25", ReadScreen());
            Assert.Equal(25, Settings.Score);
        });

        [Fact]
        public Task ActiveSubscriptionAtStartGivesFullEdition() => OnMain(() =>
        {
            // The subscription is added before Launch so the app finds it at start.
            BillingClient.AddActiveSubscription("subscription_month");
            Launch();

            Assert.False(DependencyService.Get<AppSettings>().IsLite);
            Assert.Empty(All<AdMobView>(Screen));
            // No game line ends in a label such as "(400)]", so every game shows as open.
            Assert.DoesNotContain(ReadScreen(), line => line.EndsWith("0)]"));
            Assert.Equal(new[] { "StartPage", "StatisticsPage", "RulesPage", "AboutPage" }, MenuIds().Select(item => item.Id));
        });
    }
}
