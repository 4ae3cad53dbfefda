/*
 * Button handler that records a CrashSnapshot click, stops all coroutines running on UI.instance,
 * then opens the screenshot frame, passing _pause to Show.
 */
using Vellatix.Gui;
using UnityEngine;
using Vellatix.TrialXtreme.Analytics;

namespace Vellatix.TrialXtreme.Gui
{
	public class ContextTakePhotoButtonInRace : MonoBehaviour
	{
		[SerializeField]
		private UIFrameInfo _screenshotInRace;
		[SerializeField]
		bool _pause;

        public void G_TakePhoto()
        {
            AnalyticsHelper.instance.UIClick("CrashSnapshot");
            UI.instance.StopAllCoroutines();
            _screenshotInRace.Show(_pause);
        }
    }
}
