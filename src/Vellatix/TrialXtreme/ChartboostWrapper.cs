/*
 * Wraps the Chartboost SDK as an ad provider. Interstitials and the more-apps offerwall both use
 * one shared location named "Ride". SDK auto-caching replaces explicit preloading. Interstitial
 * load failures are reported through FireAdFailed so the controller can switch to a fallback.
 */
using System;
using UnityEngine;

using ChartboostSDK;

namespace Vellatix.TrialXtreme
{
    public class ChartboostWrapper : AbstractAdsProvider
    {
        /// <summary>
        /// Static, so every instance shows at the same location.
        /// </summary>
        private static ChartboostSDK.CBLocation _location = ChartboostSDK.CBLocation.locationFromName("Ride");

        private void OnEnable()
        {
            // Subscription is paired with OnDisable so a destroyed wrapper stops receiving SDK
            // failures.
            Chartboost.didFailToLoadInterstitial += didFailToLoadInterstitial;
        }

        private void OnDisable()
        {
            Chartboost.didFailToLoadInterstitial -= didFailToLoadInterstitial;
        }

        private void didFailToLoadInterstitial(CBLocation location, CBImpressionError error)
        {
            Debug.Log("Chartboost failed to load: " + location + " " + error);
            FireAdFailed();
        }

        
        public override void InitProvider()
        {
            Chartboost.setAutoCacheAds(true);
            Debug.Log("Is Initialized: " + Chartboost.isInitialized());
        }

        /// <summary>
        /// The callback runs right after the show request, not when the ad closes.
        /// </summary>
        public override void ShowFullscreen(Action callBack)
        {
            Chartboost.showInterstitial(_location);

            if (callBack != null)
            {
                callBack();
            }
        }

        public override void PreloadFullscreen()
        {
        }

        public override void WaitCachedAndShow()
        {
            ShowFullscreen();
        }

        public override void ShowOfferwall()
        {
            if(!Chartboost.isInitialized()){return;}

            // Suppresses AdsHelper's on-resume ad for one frame change, so returning from the
            // offerwall shows no interstitial.
            AdsHelper.DisableShowOnPauseTemporarily();
            Chartboost.showMoreApps(_location);
        }
    }
}
