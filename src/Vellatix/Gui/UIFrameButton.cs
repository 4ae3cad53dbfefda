/*
 * Shows a target UI frame on click, first loading the named scene when it differs from the loaded
 * one.
 */
using UnityEngine;

namespace Vellatix.Gui
{
    public class UIFrameButton : MonoBehaviour
    {
        public string sceneName;
        public Object scene;
        public UIFrameInfo target;

        private void OnClick()
        {
            if (!enabled) return;

            ShowFrame(target, sceneName);
        }

        public static void ShowFrame(UIFrameInfo target, string sceneName)
        {
            // Unpauses time and audio before switching, so a frame reached from a paused state
            // runs normally.
            Time.timeScale = 1.0f;
            AudioListener.pause = false;

            if (string.IsNullOrEmpty(sceneName))
                UI.instance.Show(target);
            else if (Application.loadedLevelName != sceneName)
                UI.instance.LoadSceneAndShow(sceneName, target);
            else
                UI.instance.Show(target);
        }
    }
}
