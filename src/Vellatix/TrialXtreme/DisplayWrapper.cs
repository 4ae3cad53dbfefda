namespace Vellatix.TrialXtreme
{
    using System;
    using UnityEngine;

    /// <summary>
    ///     Wrap any DisplaySDK usages.
    /// </summary>
    [RequireComponent(typeof(DisplaySdk))]
    public class DisplayWrapper : AbstractAdsProvider
    {
        /// <summary>
        ///     Placement id for load Display ads.
        /// </summary>
        [SerializeField]
        string _placementId = "YOUR_DISPLAY_PLACEMENT_ID";

        /// <summary>
        ///     Wrapper instance.
        /// </summary>
        DisplaySdk _displaySdk;

        #region Public

        /// <summary>
        ///     Init SDK and set callbacks.
        /// </summary>
        public override void InitProvider()
        {
            this._displaySdk = this.GetComponent<DisplaySdk>();
            this._displaySdk.adEvent += this.OnAdEvent;
            DisplaySdk.InitDioSdk();
        }

        /// <summary>
        ///     On show ad exception callback.
        /// </summary>
        void OnAdEvent(DisplaySdk.AdEvent adEvent)
        {
            // Only the "noAd" event is handled; all other events are ignored.
            if (adEvent.evName == "noAd") {
                this.OnFailToLoadInterstitial();
            }
        }

        /// <summary>
        ///     Show fullscreen ad.
        /// </summary>
        public override void ShowFullscreen(Action callBack)
        {
            this._displaySdk.ShowAd(this._placementId);
            // The callback runs as soon as the ad is requested, without waiting for it to close.
            if (callBack != null) {
                callBack();
            }
        }

        /// <summary>
        ///     Nothing to preload because it doesn't support.
        /// </summary>
        public override void PreloadFullscreen()
        {
        }

        /// <summary>
        ///     Call show immediately.
        /// </summary>
        public override void WaitCachedAndShow()
        {
            // No caching exists, so waiting amounts to an immediate show.
            this.ShowFullscreen(null);
        }

        #endregion // Public

        #region Callbacks

        void OnFailToLoadInterstitial()
        {
            global::Debug.LogError("DisplayIO  - NO AD");
            this.FireAdFailed();
        }

        #endregion // Callbacks
    }
}
