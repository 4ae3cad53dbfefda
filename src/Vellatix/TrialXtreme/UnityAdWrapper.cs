/*
 * Fullscreen ad provider on Unity Ads for the "interstitial" placement: it initialises the SDK
 * with the platform's game id when the SDK is supported and not yet initialised.
 */
using UnityEngine;
using System;

namespace Vellatix.TrialXtreme {
	public class UnityAdWrapper : AbstractAdsProvider {

		[SerializeField]
		private string gameIDiOS = "YOUR_UNITY_ADS_IOS_GAME_ID";
		[SerializeField]
		private string gameIDAndroid = "YOUR_UNITY_ADS_ANDROID_GAME_ID";

		private string placementId = "interstitial";

		public override void InitProvider () {
			if (!UnityEngine.Advertisements.Advertisement.isInitialized && UnityEngine.Advertisements.Advertisement.isSupported) {
				// The iOS game id is used on iOS; the Android game id elsewhere.
				UnityEngine.Advertisements.Advertisement.Initialize (Application.platform == RuntimePlatform.IPhonePlayer ? gameIDiOS : gameIDAndroid);
			}
		}

		/// <summary>
		/// If the placement is not ready, nothing is shown and callBack is not invoked; if it is
		/// ready, callBack runs right after Show is called, not when the ad closes.
		/// </summary>
		public override void ShowFullscreen(Action callBack) {
			if (UnityEngine.Advertisements.Advertisement.IsReady(placementId)) {
				UnityEngine.Advertisements.Advertisement.Show(placementId);
				if (callBack != null) {
					callBack();
				}
			}
		}
			
		public override void PreloadFullscreen() {
		}

		public override void WaitCachedAndShow () {
			ShowFullscreen (null);
		}
	}
}
