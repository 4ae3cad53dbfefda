/*
 * Holds static replay-sharing state and reacts to recording callbacks. The canShare flag is raised
 * by OnStopped unless a share is in progress, and every change is announced through
 * canShareChanged.
 */
using System;
using Vellatix.Gui;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class EveryplayController : MonoBehaviour
    {
        public static event Action canShareChanged;

        private static bool _canShare = false;
        private static bool _sharing = false;

        /// <summary>
        /// The setter raises canShareChanged on every assignment, even when the value does not
        /// change.
        /// </summary>
        public static bool canShare
        {
            get { return _canShare; }
            private set
            {
                _canShare = value;
                if (canShareChanged != null)
                {
                    canShareChanged();
                }
            }
        }

        /// <summary>
        /// Readable from anywhere, but only this class can change it.
        /// </summary>
        public static bool paused { get; private set; }
        
        private void OnEnable()
        {
        }

        private void OnDisable()
        {
        }

        /// <summary>
        /// DontRequireReceiver lets frames with no Continue method ignore the message.
        /// </summary>
        private void OnStarted()
        {
            // Send notification to UI
            UI.instance.currentFrame.SendMessage("Continue", SendMessageOptions.DontRequireReceiver);
        }

        private void OnFailedToStart(string message)
        {
        }

        private void OnFailedToStop(string message)
        {
            Debug.LogError("Replay kit failed to stop: " + message);
        }

        /// <summary>
        /// Sharing becomes available when a recording stops, unless _sharing marks one as already
        /// in progress.
        /// </summary>
        private static void OnStopped()
        {
            if (!_sharing)
            {
                canShare = true;
            }
        }

        public static void Start()
        {
        }

        public static void Stop()
        {
        }

        public static void Share(string levelTitle, float time)
        {
        }

        private void OnApplicationPause(bool pause)
        {
        }

        public static void Pause()
        {
        }

        public static void Unpause()
        {
        }
    }
}
