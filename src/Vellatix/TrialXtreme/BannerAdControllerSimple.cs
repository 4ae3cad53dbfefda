/*
 * Shows a standard AdMob banner at screen centre while enabled, with the unit id chosen per
 * platform, and removes it when disabled or when a purchase succeeds. OnEnable subscribes to
 * billing success messages and may load the banner; Dispose unsubscribes and destroys it, and the
 * _disposed flag makes Dispose run once per enable even if both OnDisable and OnExit run. Its
 * static view and events are separate from BannerAdController's, so listeners of that class do not
 * react to this banner.
 */
namespace Vellatix.TrialXtreme
{
    using GoogleMobileAds.Api;
    using System;
    using UnityEngine;

    /// <summary>
    ///     Google Ads banner controller.
    /// </summary>
    public class BannerAdControllerSimple : MonoBehaviour
    {
        public static BannerView bannerView;

        [SerializeField]
        string _customAdUnitIdIphone;
        [SerializeField]
        string _customAdUnitIdAndroid;

        /// <summary>
        /// Reset in OnEnable, so each enable and disable cycle disposes exactly once.
        /// </summary>
        bool _disposed = false;

        public static event Action OnBannerShow;
        public static event Action OnBannerHide;

        /// <summary>
        ///     Initialize banner ads.
        /// </summary>
        void OnEnable()
        {
            this._disposed = false;
            // Subscribed whether or not a banner loads, so Dispose always has a listener to
            // remove.
            Messenger.AddListener<InappItem>(Billing.EventType.Success, this.OnInappSuccess);

            if (AdsHelper.adsEnabled && Config.abCenterBannerAvailable) {
                this.LoadBanner();
            }
        }

        /// <summary>
        ///     Hide banner ads.
        /// </summary>
        void OnDisable()
        {
            if (!this._disposed) {
                this.Dispose();
            }
        }

        void Dispose()
        {
            this._disposed = true;
            Messenger.RemoveListener<InappItem>(Billing.EventType.Success, this.OnInappSuccess);

            this.TryDestroyBanner();
        }

        /// <summary>
        /// Same guard as OnDisable: whichever runs first cleans up and the other returns.
        /// </summary>
        void OnExit()
        {
            if (!this._disposed) {
                this.Dispose();
            }
        }

        /// <summary>
        /// Shared by Dispose and the purchase handler; the null check makes a repeat call a no-op.
        /// </summary>
        void TryDestroyBanner()
        {
            if (bannerView != null) {
                if (OnBannerHide != null) {
                    OnBannerHide();
                }

                bannerView.Hide();
                bannerView.Destroy();
                bannerView = null;
            }
        }

        /// <summary>
        ///     Load banner on center.
        /// </summary>
        void LoadBanner()
        {
            // The iPhone unit id is used on iOS; the Android unit id is used elsewhere.
            string adUnitId = Application.platform == RuntimePlatform.IPhonePlayer ? this._customAdUnitIdIphone : this._customAdUnitIdAndroid;

            bannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Center);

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

        void OnInappSuccess(InappItem item)
        {
            // Unity's bool conversion is false for a destroyed component, so a message reaching a
            // destroyed instance does nothing.
            if (!this) return;

            // Only the banner is removed; the listener stays, and a new banner is requested only
            // on the next OnEnable.
            this.TryDestroyBanner();
        }
    }
}
