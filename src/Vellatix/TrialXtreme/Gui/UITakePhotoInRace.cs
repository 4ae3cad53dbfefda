/*
 * Takes a screenshot during a race and then returns to the matching pause or fail frame.
 * OnShowArgs records whether the frame was opened from pause and starts the capture. Later, each
 * OnShow waits one frame, takes this frame off the UI stack and shows the pause or fail frame for
 * the current ride type: knockout, tournament or any other.
 */
using System.Collections;
using Vellatix.Gui;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UITakePhotoInRace : MonoBehaviour
    {
        [SerializeField]
        private UIFrameInfo _uiFail = null;
        [SerializeField]
        private UIFrameInfo _knockoutFail = null;
        [SerializeField]
        private UIFrameInfo _contestFail = null;
        [SerializeField]
        private UIFrameInfo _uiPause = null;
        [SerializeField]
        private UIFrameInfo _knockoutPause = null;
        [SerializeField]
        private UIFrameInfo _contestPause = null;
        [SerializeField]
        private GameObject _button = null;
        
        /// <summary>
        /// Static, so the value persists across instances and is used by the next PressBack.
        /// </summary>
        private static bool _pause = false;

        public void OnShowArgs(object args)
        {
            _pause = (bool)args;

            G_TakePhoto();
        }

        public void OnShow()
        {
            StartCoroutine(GoBack());
        }

        /// <summary>
        /// Deferred by one frame, so the stack change runs after the current OnShow dispatch
        /// returns.
        /// </summary>
        IEnumerator GoBack()
        {
            yield return null;

            PressBack();
        }
        
        public void PressBack()
        {
            UI.instance.RemoveFromStack(UI.instance.currentFrameInfo);
            
			// The ride type chooses the frame pair and _pause picks between them, for example a
			// tournament ride with _pause true shows _contestPause.
			if (Ride.concreteRide is KnockoutRide)
			{
                UI.instance.Show(_pause ? _knockoutPause : _knockoutFail);
			}
			else if (Ride.concreteRide is TournamentRide)
			{
                UI.instance.Show(_pause ? _contestPause : _contestFail);
			}
			else
			{
                UI.instance.Show(_pause ? _uiPause : _uiFail);
			}
        }

        public void G_TakePhoto()
        {
            // Hides the button and the frame's context before capture. The callback gets the saved
            // screenshot path and opens the screenshot frame with it.
            _button.SetActive(false);
            UI.instance.currentFrame.ShowContext(false);
            UIHelper.instance.TakeScreenshot((string screenshotFilePath) =>
            {
                UIHelper.instance.ShowScreenshotFrame(screenshotFilePath);
            });
        }
    }
}
