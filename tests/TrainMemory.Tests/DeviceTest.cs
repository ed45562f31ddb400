/*
 * Base class for the app's device tests. Its constructor gives each test a new data folder under
 * the temp path and clears the static billing store, ad records and share requests, so every test
 * begins from an empty device. Launch sets the culture and starts the app through
 * AndroidHost.Device. The helpers find named elements on the page on screen, tap them through
 * Forms' controller calls, choose flyout menu entries and poll conditions. Test bodies go through
 * OnMain so that app code runs on the main looper. Dispose closes the activity on that looper and
 * then deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.BillingClient.Api;
using Android.Gms.Ads;
using Android.OS;
using TrainMemory.Core.ViewModels;
using TrainMemory.Core.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TrainMemory.Tests
{
    /// <summary>
    /// Starts the app on the stand-in device, as the launcher does, with a fresh data folder and
    /// store, and taps through Forms' own calls.
    /// </summary>
    public abstract class DeviceTest : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder, named by a new GUID, so saved settings never
        /// carry from one test to the next; Dispose deletes it recursively.
        /// </summary>
        private readonly string _dataFolder = Path.Combine(Path.GetTempPath(), "trainmemory-tests", Guid.NewGuid().ToString("N"));

        /// <summary>
        /// xUnit builds a new instance for every test, so these static lists are cleared before
        /// each launch and never hold records from an earlier test.
        /// </summary>
        protected DeviceTest()
        {
            BillingClient.ResetStore();
            MobileAds.ShownAdUnits.Clear();
            MobileAds.LoadedBannerUnits.Clear();
            Xamarin.Essentials.Share.Requests.Clear();
        }

        protected FormsAppCompatActivity Activity { get; private set; }
        protected Android.App.Application Device => (Android.App.Application)Android.App.Application.Context;
        /// <summary>
        /// Casts the Forms application's root page, so it only works after Launch and throws if the
        /// root is not a MainPage.
        /// </summary>
        protected MainPage MainPage => (MainPage)Xamarin.Forms.Application.Current.MainPage;
        protected Page Screen => Activity.CurrentPage;
        /// <summary>
        /// Every read builds a new view model. Code that changes values keeps one instance in a
        /// local and calls Save on it, as SetScore does.
        /// </summary>
        protected UserSettingsViewModel Settings => new UserSettingsViewModel();

        protected void Launch(string culture = "en-US")
        {
            // The culture is set before the launch because the app chooses its language from it on
            // first start (see SettingsTests).
            CultureInfo.CurrentCulture = new CultureInfo(culture);
            Activity = AndroidHost.Device.Launch(_dataFolder);
        }

        protected void Restart(string culture = "en-US")
        {
            // Restart reuses the same data folder, so saved settings outlive the restart while the
            // culture may change.
            Close();
            Launch(culture);
        }

        public void Dispose()
        {
            // Closing runs the activity's pause, stop and destroy callbacks, which reach app code,
            // so it goes through the main looper; the folder is deleted only after that.
            Looper.MainLooper.Send(_ => Close(), null);
            Directory.Delete(_dataFolder, true);
        }

        /// <summary>
        /// Runs the test on the device's main thread, where the app's code runs as on a phone.
        /// </summary>
        protected static Task OnMain(Func<Task> test)
        {
            // The completion source carries the outcome back to xUnit. A failed assertion inside
            // the posted callback is caught and set as the task's exception; without this it would
            // not fail the test.
            var done = new TaskCompletionSource();
            Looper.MainLooper.Post(async _ =>
            {
                try
                {
                    await test();
                    done.SetResult();
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            }, null);
            return done.Task;
        }

        /// <summary>
        /// Wraps a synchronous test so it still runs on the main looper and reports failures
        /// through the same task.
        /// </summary>
        protected static Task OnMain(Action test) => OnMain(() =>
        {
            test();
            return Task.CompletedTask;
        });

        /// <summary>
        /// One instance takes both the change and the Save; reading Settings twice would give two
        /// separate view models.
        /// </summary>
        protected void SetScore(int score)
        {
            var settings = Settings;
            settings.Score = score;
            settings.Save();
        }

        protected IList<string> ReadScreen() => AndroidHost.Device.ReadScreen(Activity);

        /// <summary>
        /// Only searches the page on screen by x:Name; flyout menu entries are reached through
        /// ChooseMenu instead.
        /// </summary>
        protected T Find<T>(string name) where T : Element => Screen.FindByName<T>(name);

        /// <summary>
        /// Depth-first through logical children, each parent before its children. Used to find
        /// elements with no name, such as the navigation image or ad views.
        /// </summary>
        protected static IEnumerable<T> All<T>(Element root)
        {
            if (root is T match)
                yield return match;
            foreach (var child in ((IElementController)root).LogicalChildren)
                foreach (var found in All<T>(child))
                    yield return found;
        }

        protected static void Tap(Element element)
        {
            // Buttons get SendClicked and toolbar items are activated. Any other element must be a
            // View with exactly one TapGestureRecognizer, or the cast or Single throws.
            if (element is IButtonController button)
                button.SendClicked();
            else if (element is ToolbarItem item)
                ((IMenuItemController)item).Activate();
            else
                ((View)element).GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped((View)element);
        }

        protected void Tap(string name) => Tap(Find<Element>(name));

        protected void TapToolbar(string text) => Tap(Screen.ToolbarItems.Single(item => item.Text == text));

        protected void ChooseMenu(string pageId)
        {
            // Setting SelectedItem acts like a person's tap on the menu. An id that is not in the
            // menu makes Single throw.
            var menu = ((MenuPage)MainPage.Flyout).FindByName<ListView>("ListViewMenu");
            menu.SelectedItem = MenuIds().Single(item => item.Id == pageId);
        }

        protected IList<TrainMemory.Core.Models.MenuItem> MenuIds()
        {
            var menu = ((MenuPage)MainPage.Flyout).FindByName<ListView>("ListViewMenu");
            return ((IEnumerable<TrainMemory.Core.Models.MenuItem>)menu.ItemsSource).ToList();
        }

        protected static async Task Until(Func<bool> condition)
        {
            // Polls every 20 ms up to 250 times, about five seconds, then checks once more so that
            // a timeout fails the test.
            for (var i = 0; i < 250 && !condition(); i++)
                await Task.Delay(20);
            Assert.True(condition());
        }

        private void Close()
        {
            // With no activity this returns at once, so Dispose after a test that never launched,
            // or after a Restart, does nothing more.
            if (Activity == null)
                return;
            // Pause, stop and destroy follow Android's order; per the activity above, pause sends
            // the app OnSleep and destroy drops the alert subscription.
            Activity.PerformPause();
            Activity.PerformStop();
            Activity.PerformDestroy();
            Activity = null;
        }
    }
}
