/*
 * When shown, turns off pause ads for a time and starts a video ad. One frame later it switches
 * the UI to the main menu frame.
 */
using System.Collections;
using Vellatix.Gui;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIVideoAdsStub : MonoBehaviour
    {
        [SerializeField]
        private UIFrameInfo _mainMenu = null;
        
        private void OnShow()
        {
            StartCoroutine(ShowMainMenu());

            AdsHelper.DisableShowOnPauseTemporarily();
            VideoAdsController.Show();
        }

        IEnumerator ShowMainMenu()
        {
            // Waits a frame so the switch happens after this OnShow returns, and after the ad call
            // made in the same OnShow.
            yield return null;

            UI.instance.Show(_mainMenu);
        }
    }
}
