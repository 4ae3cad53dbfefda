/*
 * Serves AdMob interstitials through the shared ads-provider interface, holding at most one
 * loading or loaded ad in a single field. Both init and preload requests load an ad with the
 * platform's unit id unless one is already held. A load failure discards the ad and reports
 * failure. Showing a ready ad releases it and starts a new load six seconds later.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
    public class AdMobWrapper : AbstractAdsProvider
    {
        [SerializeField]
        private string _iOSInterstitialId;

        [SerializeField]
        private string _androidInterstitialId;

        private InterstitialAd _preloadedAd;

        private void Preload()
        {
            // A held ad, even one still loading, blocks new requests until it fails or is shown.
            if (_preloadedAd == null)
            {
                // Only IPhonePlayer picks the iOS id; every other platform, the editor included,
                // uses the Android id.
                InterstitialAd interstitial = new InterstitialAd(Application.platform == RuntimePlatform.IPhonePlayer ? _iOSInterstitialId : _androidInterstitialId);
                AdRequest request = new AdRequest.Builder().Build();
                // Load the interstitial with the request.
                interstitial.OnAdFailedToLoad += HandleOnAdFailedToLoad;
                interstitial.LoadAd(request);
                _preloadedAd = interstitial;
            }
        }

        private void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            Debug.Log("OnAdLoaded event received." + args.Message);
            // The sender check leaves a newer held ad untouched, yet FireAdFailed is raised in
            // either case.
            if (_preloadedAd != null && ReferenceEquals(sender, _preloadedAd))
            {
                _preloadedAd.OnAdFailedToLoad -= HandleOnAdFailedToLoad;
                _preloadedAd.Destroy();
                _preloadedAd = null;
            }
            FireAdFailed();
        }

        public override void InitProvider()
        {
            Preload();
        }

        public override void PreloadFullscreen()
        {
            Preload();
        }

        public override void ShowFullscreen(Action callBack)
        {
            if (_preloadedAd != null && _preloadedAd.IsLoaded())
            {
                _preloadedAd.Show();
                _preloadedAd.Destroy();
                _preloadedAd = null;
                StartCoroutine(C_PostPreloadAd());
            }

            // The callback runs synchronously whether or not an ad was shown.
            if (callBack != null)
            {
                callBack();
            }
        }

        private System.Collections.IEnumerator C_PostPreloadAd()
        {
            yield return new WaitForSeconds(6.0f);
            Preload();
        }

        public override void WaitCachedAndShow()
        {
            ShowFullscreen(null);
        }
    }
}
