/*
 * Startup helper with chainable methods. `RegisterTypes` registers the settings object, the SQLite
 * repositories for settings, words and categories, and the localizer with Xamarin's
 * `DependencyService`. `InitLanguage` picks and saves a language only when none is stored yet.
 * `IsSubscriptionActive` asks the billing service about the app's subscription and reports false
 * on any failure.
 */
using System.Globalization;
using System.Threading.Tasks;
using TrainMemory.Core.Models;
using TrainMemory.Core.Services;
using TrainMemory.Core.Services.Billing;
using TrainMemory.Core.Services.Repositories;
using TrainMemory.Core.ViewModels;
using Xamarin.Forms;

namespace TrainMemory.Core.Ioc
{
    public class Bootstrapper
    {
        public Bootstrapper RegisterTypes()
        {
            DependencyService.Register<AppSettings>();
            // `DependencyService.Get` returns the shared global instance by default, so the flag
            // set here is what later lookups of `AppSettings` see.
            DependencyService.Get<AppSettings>().IsLite = IsLite();
            DependencyService.Register<IRepository<UserSettings>, SqliteRepository<UserSettings>>();
            DependencyService.Register<IRepository<Word>, SqliteRepository<Word>>();
            DependencyService.Register<IRepository<Category>, SqliteRepository<Category>>();
            DependencyService.Register<ILocalizer, Localizer>();
            return this;
        }

        /// <summary>
        /// A stored language wins. Otherwise the device culture's two-letter code is used if it is
        /// supported, and "EN" is the last fallback. For example, a de-DE culture yields "DE" when
        /// "DE" is in `SupportedLangsIDs`.
        /// </summary>
        public Bootstrapper InitLanguage()
        {
            var userSettings = new UserSettingsViewModel();
            // Returns without saving, leaving stored settings untouched.
            if (!userSettings.Lang.IsEmpty)
                return this;

            var twoLetters = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            twoLetters = twoLetters.ToUpper();

            if (userSettings.Lang.IsEmpty && 
                !string.IsNullOrEmpty(twoLetters) &&
                userSettings.SupportedLangsIDs.Contains(twoLetters))
                userSettings.Lang = new Language(twoLetters);

            if (userSettings.Lang.IsEmpty)
                userSettings.Lang = new Language("EN");

            userSettings.Save();
            return this;
        }

        private bool IsLite()
        {
            var res = false;
            res = true;
            return res;
        }

        /// <summary>
        /// Any exception, including one from resolving the services, is turned into false rather
        /// than propagated.
        /// </summary>
        public async Task<bool> IsSubscriptionActive()
        {
            try
            {
                var appProvider = DependencyService.Get<IAppProvider>();
                var billingService = DependencyService.Get<IBillingService>();
                return await billingService.IsSubscriptionActive(appProvider.GetSubscriptionProductId(),
                        appProvider.GetAppId());
            }
            catch {
                return false;
            }
        }
    }
}
