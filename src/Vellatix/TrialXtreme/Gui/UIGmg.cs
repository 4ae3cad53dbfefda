/*
 * On show, refills the list with game link icons and resets its scroll position; back asks
 * UIHelper to hide it.
 */
using UnityEngine;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui {
    public class UIGmg : MonoBehaviour {
        public UIList list;

        void OnShow() {
            list.UpdateList(GameLinkInfo.GetIcons());
            list.ResetPosition();
        }

        void PressBack() {
            UIHelper.instance.HideGMG();
        }
    }
}
