/*
 * Sets the about page's title and texts from the localizer service and, unless app settings mark
 * the build as lite, drops the grid's first child and collapses its row.
 */
using System.ComponentModel;
using TrainMemory.Core.Models;
using TrainMemory.Core.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TrainMemory.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [DesignTimeVisible(false)]
    public partial class AboutPage : ContentPage
    {
        public AboutPage()
        {
            InitializeComponent();
            // Runs after InitializeComponent because the named controls only exist once the XAML
            // has loaded.
            Localize();
            RemoveAd();
        }

        private void Localize()
        {
            var localizer = DependencyService.Get<ILocalizer>();
            Title = localizer.GetString("AboutPage.Title");
            LabelAppName.Text = localizer.GetString("AboutPage.LabelAppName");
            SpanAppDescription.Text = localizer.GetString("AboutPage.SpanAppDescription");
            ButtonAddComment.Text = localizer.GetString("AboutPage.ButtonAddComment");
            SpanAppComment.Text = localizer.GetString("AboutPage.SpanAppComment");
        }

        private void RemoveAd()
        {
            var appSettings = DependencyService.Get<AppSettings>();
            if (appSettings.IsLite == false)
            {
                Grid.Children.RemoveAt(0);
                // Zero height stops the emptied first row from keeping its space.
                Grid.RowDefinitions[0].Height = 0;
            }
        }
    }
}
