/*
 * Asset that describes one UI frame. Every `Show` overload hands the work to `UI.instance`; some
 * overloads also store a one-shot callback. `HandleAfterShow` runs that callback, clears it, and
 * then raises the shared static `afterShow`.
 */
using System;
using UnityEngine;

namespace Vellatix.Gui {
	public class UIFrameInfo : Asset {
		public bool needStacking = true;
		public bool titleManuallySet = false;

		public static Action<UIFrameInfo> afterShow = (f) => {};

		public void Show(object arg = null) {
			UI.instance.Show(this, arg);
		}

		public void Show(object arg, bool immediate) {
			UI.instance.Show(this, immediate, arg);
		}

		Action _onAfterShow;
		public void Show(object arg, Action onAfterShow) {
			// A later `Show` call overwrites this callback if it comes before `HandleAfterShow`
			// runs.
			_onAfterShow = onAfterShow;
			Show(arg);
		}

		public void ShowOnScene(string sceneName, object arg = null, Action onAfterShow = null) {
			_onAfterShow = onAfterShow;
			UI.instance.LoadSceneAndShow(sceneName, this, arg);
		}

		public void HandleAfterShow() {
			if(_onAfterShow != null)
				_onAfterShow();
			// The callback is cleared so it fires only once per show.
			_onAfterShow = null;

			afterShow(this);
		}
	}
}
