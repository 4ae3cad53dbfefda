/*
 * Button handler that asks TipController for the next tip for the UI's current frame.
 */
using Vellatix.Gui;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UITip : MonoBehaviour
    {
        private void G_ShowNextTip()
        {
            TipController.ShowNextTip(UI.instance.currentFrameInfo);
        }
    }
}
