/*
 * Ad provider whose show step only reports a request through AdRequested and then runs the
 * callback; init and preload do nothing, and OnFail forwards to FireAdFailed.
 */
using UnityEngine;
using System;

namespace Vellatix.TrialXtreme {
	public class SupersonicWrapper : AbstractAdsProvider {

		[SerializeField]
		private string applicationKeyiOS;
		[SerializeField]
		private string applicationKeyAndroid;

		public override void InitProvider () {
		}

		public override void ShowFullscreen(Action callBack) {
			AdRequested();
			if (callBack != null) {
				callBack();
			}
		}

		public override void WaitCachedAndShow () {
			ShowFullscreen (null);
		}

		public override void PreloadFullscreen() {
		}

		private void OnFail(string err) {
			FireAdFailed();
		}

		void OnEnable() {
		}

		void OnDisable() {
		}
	}
}
