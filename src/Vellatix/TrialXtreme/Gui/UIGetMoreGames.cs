/*
 * Shows the more-games button only while ads are enabled, and hands the button press to UIHelper.
 */
using UnityEngine;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIGetMoreGames : MonoBehaviour
    {
        [SerializeField]
        UIFrameInfo _gmgFrame;
        [SerializeField]
        GameObject _buttonGMG;

        void OnShow() {
            _buttonGMG.SetActive(AdsHelper.adsEnabled);
        }

        void G_GetMoreGames() {
            UIHelper.instance.HandleGmg();
        }
    }
}
