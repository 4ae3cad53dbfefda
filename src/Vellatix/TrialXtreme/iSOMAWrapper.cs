/*
 * Ad provider whose show step only reports a request through AdRequested and never runs the
 * callback; init and preload do nothing, and OnFail forwards to FireAdFailed.
 */
using UnityEngine;
using System;

namespace Vellatix.TrialXtreme {
	public class iSOMAWrapper :AbstractAdsProvider {

		[SerializeField]
		private int publisherId;
		[SerializeField]
		private int adspaceId;

		void OnEnable() {
		}

		void OnDisable() {
		}

		private void OnFail() {
			FireAdFailed();
		}

		public override void InitProvider () {
		}

		public override void PreloadFullscreen() {
		}

		public override void ShowFullscreen(Action callBack) {
			AdRequested();
		}

		public override void WaitCachedAndShow () {
			ShowFullscreen (null);
		}
	}
}
