/*
 * A click asks the UI singleton to show the login frame.
 */
using Vellatix;
using Vellatix.Gui;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui {
    public class UIGoOnlineButton : MonoBehaviour {
        protected void OnClick() {
            UI.instance.ShowLoginFrame(true);
        }
    }
}
