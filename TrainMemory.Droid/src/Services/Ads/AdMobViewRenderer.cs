/*
 * Renders each AdMobView as a native banner-size AdView for the view's ad unit and requests one ad
 * when the native control is made.
 */
using Android.Content;
using Android.Gms.Ads;
using TrainMemory.Core.Views;
using TrainMemory.Droid.Services.Ads;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(AdMobView), typeof(AdMobViewRenderer))]

namespace TrainMemory.Droid.Services.Ads
{
    /// <summary>
    /// Shows AdMobView as the ads SDK's banner for its ad unit.
    /// </summary>
    public class AdMobViewRenderer : ViewRenderer<AdMobView, AdView>
    {
        public AdMobViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<AdMobView> e)
        {
            base.OnElementChanged(e);
            // A control is made only once, and only while attached to an element, so the renderer
            // never builds a second banner.
            if (e.NewElement == null || Control != null)
                return;
            var adView = new AdView(Context)
            {
                AdSize = AdSize.Banner,
                AdUnitId = e.NewElement.AdUnitId
            };
            adView.LoadAd(new AdRequest.Builder().Build());
            SetNativeControl(adView);
        }
    }
}
