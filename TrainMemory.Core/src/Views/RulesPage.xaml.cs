/*
 * Builds a page that explains each game mode in localized text and sends the user back to the
 * start page when the OK button is clicked. The constructor loads the XAML, fills every label,
 * span and the button from the localizer, then removes the first child of the main stack when the
 * app settings say the build is not the lite one.
 */
namespace TrainMemory.Core.Views
{
    using Xamarin.Forms.Xaml;
    using Services;
    using Xamarin.Forms;
    using ViewModels;
    using Models;
    using System;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RulesPage : ContentPage
    {
        /// <summary>
        /// Re-read on each access, so it follows the current application root; the as cast gives
        /// null when that root is not a MainPage.
        /// </summary>
        private MainPage MainPage => Xamarin.Forms.Application.Current.MainPage as MainPage;

        public RulesPage()
        {
            // Must run first, since Localize and RemoveAd use XAML-named elements that are null
            // until it runs.
            this.InitializeComponent();
            this.Localize();
            this.RemoveAd();
        }

        /// <summary>
        /// As an async void event handler, any exception from navigation is not returned to the
        /// button that raised the event.
        /// </summary>
        private async void ButtonOnClicked(object sender, EventArgs e)
        {
            await this.MainPage.NavigateToPage("StartPage");
        }

        private void Localize()
        {
            var localizer = DependencyService.Get<ILocalizer>();
            // Every key follows the pattern "RulesPage." plus the name of the control that
            // receives the text.
            this.Title = localizer.GetString("RulesPage.Title");
            this.LabelMemorizePicture.Text = localizer.GetString("RulesPage.LabelMemorizePicture");
            this.LabelMemorizeWord.Text = localizer.GetString("RulesPage.LabelMemorizeWord");
            this.LabelMemorizeNumber.Text = localizer.GetString("RulesPage.LabelMemorizeNumber");
            this.LabelFindPairs.Text = localizer.GetString("RulesPage.LabelFindPairs");
            this.LabelMemorizeDecimals.Text = localizer.GetString("RulesPage.LabelMemorizeDecimals");
            this.LabelMemorizeMix.Text = localizer.GetString("RulesPage.LabelMemorizeMix");
            this.SpanMemorizePictureDescription.Text = localizer.GetString("RulesPage.SpanMemorizePictureDescription");
            this.SpanMemorizeWordDescription.Text = localizer.GetString("RulesPage.SpanMemorizeWordDescription");
            this.SpanMemorizeNumberDescription.Text = localizer.GetString("RulesPage.SpanMemorizeNumberDescription");
            this.SpanFindPairsDescription.Text = localizer.GetString("RulesPage.SpanFindPairsDescription");
            this.SpanMemorizeDecimalsDescription.Text = localizer.GetString("RulesPage.SpanMemorizeDecimalsDescription");
            this.SpanMemorizeMixDescription.Text = localizer.GetString("RulesPage.SpanMemorizeMixDescription");
            this.SpanStatisticsDescription.Text = localizer.GetString("RulesPage.SpanStatisticsDescription");
            this.ButtonOk.Text = localizer.GetString("RulesPage.ButtonOk");
        }

        private void RemoveAd()
        {
            var settingsService = DependencyService.Get<AppSettings>();

            if (!settingsService.IsLite)
            {
                // Assumes the XAML gives MainStack at least one child; RemoveAt(0) throws on an
                // empty collection.
                this.MainStack.Children.RemoveAt(0);
            }
        }
    }
}
