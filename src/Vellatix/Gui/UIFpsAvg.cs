/*
 * Keeps a rolling average of the frame rate over the last `_avgDuration` seconds of unscaled time
 * and uses it once to decide whether shadows stay on. `Update` adds a sample every frame, drops
 * samples older than the window and recomputes the mean into `fps`. The coroutine waits for login
 * plus five seconds, then records "fpsChecked" and turns shadows off if the average is below
 * `_minFps`. Once that flag is stored, `Awake` removes the component at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Vellatix.Gui {
	public class UIFpsAvg : MonoBehaviour {

		[SerializeField]
		Color _labelColor = Color.red;
		[SerializeField]
		float _avgDuration = 5.0f;
		[SerializeField]
		float _minFps = 35.0f;

		public float fps { get; private set; }
		bool _disableShadows;

		struct FpsSnapshot {
			public float fps;
			public float time;
		}

		readonly Queue<FpsSnapshot> _fpsSnapshots = new Queue<FpsSnapshot>();

		void Awake() {
			if(Registry.settings.GetBool("fpsChecked", false))
				DestroyImmediate(this);
		}

		void Start() {
			DontDestroyOnLoad(gameObject);
			StartCoroutine(FpsTester());
		}

		float getFps() {
			// The 0.001 s floor caps a sample at 1000 fps and avoids dividing by zero on a
			// zero-length frame.
			return 1f / Mathf.Max(Time.unscaledDeltaTime, 0.001f);
		}

		void Update() {
			_fpsSnapshots.Enqueue( new FpsSnapshot {
				fps = getFps(),
				time = Time.unscaledTime
			});
			// The sample just queued is zero seconds old, so this loop stops before emptying the
			// queue; with a 5 s window, a sample taken at 10.0 s is dropped at 15.1 s.
			while(Time.unscaledTime - _fpsSnapshots.Peek().time > _avgDuration) {
				_fpsSnapshots.Dequeue();
			}

			fps = 0;
			if(_fpsSnapshots.Count > 0) {
				_fpsSnapshots.ForEach(snap => {
					fps += snap.fps;
				});
				fps /= _fpsSnapshots.Count;
			}
		}

		IEnumerator FpsTester() {
			while(!TrialXtreme.GameServer.loggedIn) yield return null;
			yield return new WaitForSeconds(5);
			// Waited for 5s So the fps begins to stabilize.

			if(!Registry.settings.GetBool("fpsChecked", false)) {
				Registry.settings.Set("fpsChecked", true);
				_disableShadows = fps < _minFps;
				// The `&=` can only switch shadows off, never back on.
				TrialXtreme.Config.enableShadows &= !_disableShadows;
				Debug.Log(_disableShadows ? "Shadows have beed disabled": "Shadows have beed kept");
			}
		}
	}
}
