// Stand-in for Xamarin.Forms' Android platform: the activity that shows a Forms application.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Android.App;
using Xamarin.Forms.Internals;
using Application = Xamarin.Forms.Application;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Shows the application's page as a phone does: the page on screen is platform-enabled and
    /// gets OnAppearing, the page it replaces OnDisappearing; each of its views with a registered
    /// renderer gets one; the app gets OnStart, OnSleep and OnResume with the activity's lifecycle;
    /// alerts are printed and answered.
    /// </summary>
    public class FormsAppCompatActivity : Activity
    {
        private readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> _renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();
        private Application _application;
        private bool _isStarted;
        private bool _isPaused;

        /// <summary>
        /// The page on screen.
        /// </summary>
        public Page CurrentPage { get; private set; }

        /// <summary>
        /// Every alert shown, as "title: message".
        /// </summary>
        public IList<string> Alerts { get; } = new List<string>();

        /// <summary>
        /// The button the person taps on the next alerts: true for accept; null taps cancel.
        /// </summary>
        public bool? AlertAnswer { get; set; }

        protected void LoadApplication(Application application)
        {
            _application = application;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, OnAlert);
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    ShowCurrentPage();
            };
            application.DescendantAdded += (sender, e) => ShowCurrentPage();
            ShowCurrentPage();
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (_isStarted)
                return;
            _isStarted = true;
            _application?.SendStart();
        }

        protected override void OnPause()
        {
            base.OnPause();
            _isPaused = true;
            _application?.SendSleep();
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (!_isPaused)
                return;
            _isPaused = false;
            _application?.SendResume();
        }

        protected override void OnDestroy()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            base.OnDestroy();
        }

        private void ShowCurrentPage()
        {
            Enable(_application.MainPage);
            var page = VisiblePage(_application.MainPage);
            if (page == CurrentPage)
                return;
            var oldPage = CurrentPage;
            CurrentPage = page;
            oldPage?.SendDisappearing();
            page?.SendAppearing();
            // After OnAppearing, where some pages set the BindingContext that their views bind.
            if (page != null && page == CurrentPage)
                CreateRenderers(page);
        }

        private void CreateRenderers(Element element)
        {
            if (element is VisualElement view && !_renderers.TryGetValue(view, out _))
            {
                var renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(view, this);
                if (renderer != null)
                {
                    _renderers.Add(view, renderer);
                    renderer.SetElement(view);
                }
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                CreateRenderers(child);
        }

        private static Page VisiblePage(Page page)
        {
            switch (page)
            {
                case FlyoutPage flyoutPage:
                    return VisiblePage(flyoutPage.Detail);
                case NavigationPage navigationPage:
                    return VisiblePage(navigationPage.CurrentPage);
                default:
                    return page;
            }
        }

        private static void Enable(Page page)
        {
            if (page == null)
                return;
            page.IsPlatformEnabled = true;
            if (page is FlyoutPage flyoutPage)
            {
                Enable(flyoutPage.Flyout);
                Enable(flyoutPage.Detail);
            }
            if (page is NavigationPage navigationPage)
            {
                foreach (var child in navigationPage.Navigation.NavigationStack)
                    Enable(child);
            }
        }

        private void OnAlert(Page page, AlertArguments arguments)
        {
            if (Application.Current != _application)
                return;
            var answer = arguments.Accept != null && AlertAnswer == true;
            Console.WriteLine($"Alert: {arguments.Title}: {arguments.Message} [{(answer ? arguments.Accept : arguments.Cancel)}]");
            Alerts.Add($"{arguments.Title}: {arguments.Message}");
            arguments.SetResult(answer);
        }
    }
}
