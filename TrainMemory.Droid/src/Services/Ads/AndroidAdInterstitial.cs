/*
 * Keeps at most one interstitial ad ready. The class is its own load callback, so OnAdLoaded
 * stores what InitAd or ShowAd asked for. InitAd must run first, because it sets the ad unit that
 * every load uses.
 */
using Android.App;
using Android.Gms.Ads;
using Android.Gms.Ads.Interstitial;
using TrainMemory.Core.Services;
using Xamarin.Essentials;

namespace TrainMemory.Droid.Services.Ads
{
    /// <summary>
    /// Keeps one interstitial ad loaded; showing it loads the next.
    /// </summary>
    public class AndroidAdInterstitial : InterstitialAdLoadCallback, IAdInterstitial
    {
        private string _adUnit;
        private InterstitialAd _interstitialAd;

        public void InitAd(string adUnit)
        {
            _adUnit = adUnit;
            LoadAd();
        }

        public void ShowAd()
        {
            if (_interstitialAd == null)
            {
                // With no ad loaded yet, nothing is shown. A load starts so that a later call can
                // show one.
                LoadAd();
                return;
            }
            var interstitialAd = _interstitialAd;
            // The field is cleared before Show so the same ad is never shown twice, and the next
            // ad starts loading at once.
            _interstitialAd = null;
            interstitialAd.Show(Platform.CurrentActivity);
            LoadAd();
        }

        public override void OnAdLoaded(InterstitialAd interstitialAd)
        {
            _interstitialAd = interstitialAd;
        }

        private void LoadAd()
        {
            InterstitialAd.Load(Application.Context, _adUnit, new AdRequest.Builder().Build(), this);
        }
    }
}
