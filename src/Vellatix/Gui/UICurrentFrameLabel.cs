/*
 * Keeps the attached UILabel showing the current frame's title, refreshed on Start, on each UI
 * frame change and on each changeTitle call. Frames whose info has titleManuallySet show the last
 * changeTitle string instead, and when there is no current frame the label is cleared.
 */
using System;
using UnityEngine;

namespace Vellatix.Gui
{
    [RequireComponent(typeof(UILabel))]
    public class UICurrentFrameLabel : MonoBehaviour
    {
        public static Action<string> changeTitle = delegate(string title) { };
        /// <summary>
        /// Static, so one value is shared by all instances and kept across frame changes.
        /// </summary>
        static string _manualTitle = string.Empty;

        void Start()
        {
            SetTitle();
        }

        void OnEnable()
        {
            UI.currentFrameChanged += currentFrameChanged;
            changeTitle += OnChangeTitle;
        }

        void OnDisable()
        {
            UI.currentFrameChanged -= currentFrameChanged;
            changeTitle -= OnChangeTitle;
        }

        void currentFrameChanged(UIFrameInfo obj)
        {
            SetTitle();
        }

        void SetTitle()
        {
            UIFrame frame = UI.instance.currentFrame;

            if (!frame) {
                GetComponent<UILabel>().text = string.Empty;
                return;
            }

            GetComponent<UILabel>().text = frame.info.titleManuallySet == true ? _manualTitle : frame.title;
        }

        void OnChangeTitle(string title)
        {
            _manualTitle = title;
            SetTitle();
        }
    }
}
