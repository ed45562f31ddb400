/*
 * Builds the side menu from a list of page IDs, titled through the localizer. Selecting an entry
 * asks MainPage to show the page with that ID.
 */
using System.Collections.Generic;
using System.Linq;
using TrainMemory.Core.Models;
using TrainMemory.Core.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MenuItem = TrainMemory.Core.Models.MenuItem;

namespace TrainMemory.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : ContentPage
    {
        /// <summary>
        /// This is null when the application's main page is of another type.
        /// </summary>
        private MainPage MainPage => Application.Current.MainPage as MainPage;

        public MenuPage()
        {
            InitializeComponent();
            InitMenuItems();
        }

        /// <summary>
        /// One entry per page of MainPage; the full edition has nothing to buy, so it leaves out
        /// the purchase and subscription entries.
        /// </summary>
        private void InitMenuItems()
        {
            var localizer = DependencyService.Get<ILocalizer>();
            var pageIds = new List<string> { "StartPage", "PurchasePage", "SubscriptionPage", "StatisticsPage", "RulesPage", "AboutPage" };
            // The Lite edition keeps all six entries.
            if (!DependencyService.Get<AppSettings>().IsLite)
                pageIds.RemoveAll(id => id == "PurchasePage" || id == "SubscriptionPage");

            ListViewMenu.ItemsSource = pageIds.Select(id => new MenuItem
            {
                Id = id,
                Title = localizer.GetString("MenuPage." + id),
                ImageUrl = "app_icon_menu.png"
            }).ToList();
        }

        private async void ListViewMenuOnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (!(e.SelectedItem is MenuItem item))
                return;
            // Clearing the selection lets the same entry be picked again. The event it raises
            // carries null, which the check above ignores.
            ListViewMenu.SelectedItem = null;
            await MainPage.NavigateToPage(item.Id);
        }
    }
}
