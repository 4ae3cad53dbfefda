/*
 * Fullscreen ad provider that alternates between a StartApp interstitial and an Audience Network
 * interstitial. isFacebook selects the network: InitProvider picks one at random, showing a
 * StartApp ad switches the flag to Audience Network, and showing an Audience Network ad switches
 * it back. Audience Network ads load through Preload, which keeps the loaded ad in _preloadedAd
 * until ShowFacebookAd uses it up.
 */
using UnityEngine;
using System;

namespace Vellatix.TrialXtreme {
	public class StartAppFacebookWrapper :AbstractAdsProvider, StartApp.StartAppWrapper.AdEventListener {

		private bool startAppLoaded = false;

		[SerializeField]
		private string _facebookIdAndroid = "YOUR_FACEBOOK_ANDROID_PLACEMENT_ID";
		[SerializeField]
		private string _facebookIdIos = "YOUR_FACEBOOK_IOS_PLACEMENT_ID";

		private AudienceNetwork.InterstitialAd _preloadedAd;

		private bool isFacebook;

		public override void InitProvider () {
			// Random.value lies in [0, 1], so values above 0.5 choose Audience Network, giving
			// roughly even odds; that branch shows its ad as soon as it loads.
			isFacebook = UnityEngine.Random.value > 0.5f;
			if (!isFacebook) {
				StartApp.StartAppWrapper.loadAd(this);
			} else {
				Preload(ShowFacebookAd);
			}
		}

		/// <summary>
		/// Only the StartApp path invokes callBack; the Audience Network path shows a cached ad, or
		/// loads one and shows it on arrival, without calling it.
		/// </summary>
		public override void ShowFullscreen(Action callBack) {
			if (isFacebook) {
				Debug.Log("STAFB: Show Fb");
				if (_preloadedAd != null) {
					ShowFacebookAd(_preloadedAd);
				} else {
					Preload(ShowFacebookAd);
				}
			} else {
				Debug.Log("STAFB: Show STA");
				startAppLoaded = false;
				StartApp.StartAppWrapper.showAd();
				// The flag flips before PreloadFullscreen, so the preload that follows requests an
				// Audience Network ad instead of another StartApp one.
				isFacebook = true;
				PreloadFullscreen();
				if (callBack != null) {
					callBack();
				}
			}
		}

		/// <summary>
		/// startAppLoaded suppresses repeat StartApp load requests until the next StartApp show
		/// clears it.
		/// </summary>
		public override void PreloadFullscreen () {
			if (isFacebook) {
				Preload(null);
			} else {
				if (!startAppLoaded) {
					StartApp.StartAppWrapper.loadAd(this);
					startAppLoaded = true;
				}
				AdRequested ();
			}
		}

		public override void WaitCachedAndShow () {
			Debug.Log ("WaitCachedAndShow appear, but should not");
		}

		private void Preload(Action<AudienceNetwork.InterstitialAd> onLoad) {
			// The iOS placement id is used on iOS; the Android one elsewhere.
			var intersitialAd = new AudienceNetwork.InterstitialAd(Application.platform == RuntimePlatform.IPhonePlayer ? _facebookIdIos : _facebookIdAndroid);
			intersitialAd.Register(gameObject);
			// A loaded ad is cached even when onLoad is null, so a later ShowFullscreen can show
			// it directly.
			intersitialAd.InterstitialAdDidLoad = () => {
				Debug.Log(" === Interstitial ad loaded. === ");
				_preloadedAd = intersitialAd;
				if (onLoad != null) {
					onLoad(intersitialAd);
				}	
			};
			// A failed load clears the cache, so the next show starts a new load.
			intersitialAd.InterstitialAdDidFailWithError = error => {
				Debug.LogError(" === Interstitial ad failed to load with error: " + error);
				_preloadedAd = null;
			};

			intersitialAd.LoadAd();
		}

		/// <summary>
		/// Clearing the cache and the flag makes the next show use StartApp.
		/// </summary>
		private void ShowFacebookAd(AudienceNetwork.InterstitialAd ad) {
			ad.Show();
			_preloadedAd = null;
			isFacebook = false;
		}

		#region StartApp Callbacks

		public void onReceiveAd () {
			Debug.Log ("STA:Received");
		}

		public void onFailedToReceiveAd () {
			Debug.Log ("STA:Failed Ad received");
		}

		private void failedLoadAd (string Error) {
			Debug.Log ("STA:" + Error);
		}

		private void failedShowAd (string Error) {
			Debug.Log ("STA:" + Error);
		}

		#endregion
	}
}
