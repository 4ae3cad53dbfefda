/*
 * Static calls drive Everyplay recording and keep two flags: canShare turns on once this code
 * starts a recording and gates the sharing modal, while paused remembers a game-requested pause so
 * the component's app-pause handler does not resume recording behind it.
 */
using UnityEngine;
using Vellatix.TrialXtreme;

namespace Vellatix
{
    public class EveryplayController : MonoBehaviour {
        public static bool canShare { get; private set; }
        public static bool paused { get; private set; }
        void Awake () {
            Everyplay.WasClosed += OnEveryplayClosed;
        }

        /// Public API

        public static void Start () {
            // Skipped while a recording is already running, so a repeated Start does not restart
            // it.
            if (!Everyplay.IsRecording()) {
                Everyplay.StartRecording();
                canShare = true;
            }
        }

        public static void Pause () {
            Everyplay.PauseRecording();
            paused = true;
        }

        public static void Unpause () {
            Everyplay.ResumeRecording();
            paused = false;
        }

        public static void Stop () {
            Everyplay.StopRecording();
            paused = false;
        }

        public static void Share (string levelTitle, float time) {
            if (canShare) {
                AdsHelper.DisableShowOnPauseTemporarily(); // no need to show an interstitial when this pauses
                
                Everyplay.SetMetadata("level_title", levelTitle);
                // Time is sent as whole milliseconds rounded up, e.g. 2.0004 seconds gives 2000.4,
                // stored as 2001.
                Everyplay.SetMetadata("time", Mathf.CeilToInt(time * 1000));

                Everyplay.ShowSharingModal();
            }
        }

        /// Callbacks

        void OnEveryplayClosed () {
            Debug.Log(" ==== OnEveryplayClosed ===");
        }

        void OnApplicationPause (bool pause) {
            // On returning from background, recording stays paused if Pause was called earlier;
            // otherwise it resumes.
            if (pause || paused) {
                Everyplay.PauseRecording();
            }
            else {
                Everyplay.ResumeRecording();
            }
        }
    }
}
