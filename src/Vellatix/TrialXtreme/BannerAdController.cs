/*
 * Shows an AdMob smart banner at the top of the screen while this component is enabled, but only
 * when ads are enabled and the config flag allows it, and removes it on disable. The banner is
 * kept in a static field so other components can check whether one is live, and the static events
 * tell listeners when a banner has finished loading and when it is torn down.
 */
namespace Vellatix.TrialXtreme
{
    using GoogleMobileAds.Api;
    using System;
    using UnityEngine;

    /// <summary>
    ///     Google Ads banner controller.
    /// </summary>
    public class BannerAdController : MonoBehaviour
    {
        /// <summary>
        /// Static, so one banner is tracked across all instances; null means none is live.
        /// </summary>
        public static BannerView bannerView;

        /// <summary>
        /// Raised from the load handler, so only once the ad has actually loaded, not when it is
        /// requested.
        /// </summary>
        public static event Action OnBannerShow;
        public static event Action OnBannerHide;

        /// <summary>
        ///     Initialize banner ads.
        /// </summary>
        void OnEnable()
        {
            if (AdsHelper.adsEnabled && Config.abSmartBannerAvailable) {
                this.LoadBanner();
            }
        }

        /// <summary>
        ///     Hide banner ads.
        /// </summary>
        void OnDisable()
        {
            if (bannerView != null) {
                if (OnBannerHide != null) {
                    OnBannerHide();
                }

                // The hide event fires first, then the view is hidden, destroyed and cleared, so a
                // second disable does nothing.
                bannerView.Hide();
                bannerView.Destroy();
                bannerView = null;
            }
        }

        /// <summary>
        ///     Load banner on top.
        /// </summary>
        void LoadBanner()
        {
            string bannerId = "YOUR_ADMOB_BANNER_UNIT_ID";
            bannerView = new BannerView(bannerId, AdSize.SmartBanner, AdPosition.Top);

            // Attached before LoadAd so the load completion cannot be missed.
            bannerView.OnAdLoaded += this.HandleOnAdLoaded;
            AdRequest request = new AdRequest.Builder().Build();
            bannerView.LoadAd(request);
        }

        void HandleOnAdLoaded(object sender, EventArgs args)
        {
            if (OnBannerShow != null) {
                OnBannerShow();
            }
        }
    }
}
