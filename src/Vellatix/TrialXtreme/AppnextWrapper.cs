namespace Vellatix.TrialXtreme
{
    using System;
    using UnityEngine;

    /// <summary>
    ///     Appnext ads provider.
    /// </summary>
    public class AppnextWrapper : AbstractAdsProvider
    {
        /// <summary>
        ///     Placements id on android.
        /// </summary>
        [SerializeField]
        string placementAndroid;

        /// <summary>
        ///     Placements id on iOS.
        /// </summary>
        [SerializeField]
        string placementiOS;

        /// <summary>
        ///     Fullscreen interstitial.
        /// </summary>
        appnext.Interstitial _interstitial;

        /// <summary>
        ///     Show fullscreen ad after load.
        /// </summary>
        bool _showAfterLoad;

        /// <summary>
        ///     Returns placement id for current platform.
        /// </summary>
        string placement
        {
            // The iOS placement on iOS, otherwise the Android placement.
            get { return Application.platform == RuntimePlatform.IPhonePlayer ? this.placementiOS : this.placementAndroid; }
        }

        #region Public

        /// <summary>
        ///     Init ads SDK.
        /// </summary>
        public override void InitProvider()
        {
            this._interstitial = new appnext.Interstitial(this.placement);
            // Handlers are added once per InitProvider, so calling it twice would replace
            // _interstitial but keep the old one's handlers attached.
            this._interstitial.onAdErrorDelegate += OnFailToLoadInterstitial;
            this._interstitial.onAdLoadedDelegate += OnAdLoaded;
        }

        /// <summary>
        ///     Show fullscreen ad.
        /// </summary>
        public override void ShowFullscreen(Action callBack)
        {
            // Cleared before showing, so a load finishing later does not show a second ad.
            this._showAfterLoad = false;
            this._interstitial.showAd();

            // The callback runs right after showAd is requested, not when the ad closes.
            if (callBack != null) {
                callBack();
            }
        }

        /// <summary>
        ///     Preload ads for show later.
        /// </summary>
        public override void PreloadFullscreen()
        {
            this._interstitial.loadAd();
        }

        /// <summary>
        ///     Wait cached load and show ads.
        /// </summary>
        public override void WaitCachedAndShow()
        {
            // OnAdLoaded shows the ad only while this flag is set; PreloadFullscreen leaves it as
            // is.
            this._showAfterLoad = true;
            this._interstitial.loadAd();
        }

        #endregion // Public

        #region Callbacks

        /// <summary>
        ///     Callback for load fullscreen ads.
        /// </summary>
        void OnAdLoaded(appnext.Ad ad)
        {
            if (this._showAfterLoad) {
                // ShowFullscreen clears _showAfterLoad, so one WaitCachedAndShow yields at most
                // one automatic show.
                ShowFullscreen(null);
            }
        }

        /// <summary>
        ///     Callback for failed fullscreen loading.
        /// </summary>
        void OnFailToLoadInterstitial(appnext.Ad ad, string error)
        {
            global::Debug.LogError("Appnext failed to load interstitial");
            this.FireAdFailed();
        }

        #endregion // Callbacks
    }
}
