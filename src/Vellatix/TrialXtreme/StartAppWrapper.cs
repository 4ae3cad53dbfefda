/*
 * Fullscreen ad provider on the StartApp interstitial API: every show clears adLoaded and at once
 * requests the next ad, and each StartApp failure callback is reported through FireAdFailed.
 */
using UnityEngine;
using System;

namespace Vellatix.TrialXtreme {
	public class StartAppWrapper :AbstractAdsProvider, StartApp.StartAppWrapper.AdEventListener {

		/// <summary>
		/// True once a load has been requested since the last show; it does not track whether the
		/// ad arrived.
		/// </summary>
		private bool adLoaded = false;

		public override void InitProvider () {
			StartApp.StartAppWrapper.loadAd(this);
		}

		public override void PreloadFullscreen () {
			if (!adLoaded) {
				StartApp.StartAppWrapper.loadAd(this);
				adLoaded = true;
			}
			AdRequested ();
		}

		public override void ShowFullscreen(Action callBack) {
			adLoaded = false;
			StartApp.StartAppWrapper.showAd();
			PreloadFullscreen ();
			if (callBack != null) {
				callBack();
			}
		}

		public override void WaitCachedAndShow () {
			PreloadFullscreen ();
			ShowFullscreen (null);
		}

		#region StartApp Callbacks

		public void onReceiveAd () {
		}

		public void onFailedToReceiveAd () {
			FireAdFailed ();
		}

		private void failedLoadAd (string Error) {
			FireAdFailed ();
		}

		private void failedShowAd (string Error) {
			FireAdFailed ();
		}

		#endregion
	}
}
