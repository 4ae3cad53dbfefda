namespace Vellatix.TrialXtreme
{
    using System;
    using AudienceNetwork;
    using UnityEngine;

    /// <summary>
    ///     Wrapper for Facebook ads SDK library.
    /// </summary>
    public class FacebookAdsWrapper : AbstractAdsProvider
    {
        /// <summary>
        ///     Object for cached fullscreen ad.
        /// </summary>
        InterstitialAd _preloadedAd;

        [SerializeField]
        string _placementIdAndroid = "YOUR_FB_ANDROID_PLACEMENT_ID";

        [SerializeField]
        string _placementIdIos = "YOUR_FB_IOS_PLACEMENT_ID";

        #region Public

        /// <summary>
        ///     Initialize Facebook ads SDK.
        /// </summary>
        public override void InitProvider()
        {
        }

        /// <summary>
        ///     Preload fullscreen ad.
        /// </summary>
        public override void PreloadFullscreen()
        {
            // No callback, so the loaded ad is only stored for the next ShowFullscreen.
            this.Preload(null);
        }

        /// <summary>
        ///     Show fullscreen ad.
        /// </summary>
        public override void ShowFullscreen(Action callBack)
        {
            if (this._preloadedAd != null) {
                // A cached ad is shown once and then cleared, so each show consumes one preload.
                this.ShowAd(this._preloadedAd);
            } else {
                // Without a cached ad a load starts and the ad shows once it arrives; the caller's
                // callback is never invoked.
                this.Preload(this.ShowAd);
            }
        }

        void ShowAd(InterstitialAd ad)
        {
            ad.Show();
            this._preloadedAd = null;
        }

        void Preload(Action<InterstitialAd> onLoad)
        {
            // The iOS placement id on iOS, otherwise the Android one. The local shadows the field,
            // which is set only in the load handler.
            InterstitialAd _preloadedAd = new InterstitialAd(Application.platform == RuntimePlatform.IPhonePlayer ? _placementIdIos : _placementIdAndroid);
            _preloadedAd.Register(this.gameObject);
            _preloadedAd.InterstitialAdDidLoad = (delegate() {
                global::Debug.Log(" === Interstitial ad loaded. === ");
                // The field is set before onLoad, and ShowAd then clears it again.
                this._preloadedAd = _preloadedAd;
                if (onLoad != null) {
                    onLoad(_preloadedAd);
                }
            });
            _preloadedAd.InterstitialAdDidFailWithError = ((string error) => {
                global::Debug.LogError(" === Interstitial ad failed to load with error: " + error);
                this._preloadedAd = null;

                // Failure clears any earlier cached ad too, not just this request.
                FireAdFailed();
            });

            _preloadedAd.LoadAd();
        }

        /// <summary>
        ///	Not implemented for this type of ads.
        /// </summary>
        public override void WaitCachedAndShow()
        {
        }

        /// <summary>
        ///	Not implemented for this type of ads.
        /// </summary>
        public override void ShowOfferwall()
        {
        }

        #endregion // Public
    }
}
