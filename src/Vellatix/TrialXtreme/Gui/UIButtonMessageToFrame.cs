/*
 * Forwards a button click as a named message to the UI's current frame.
 */
using UnityEngine;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIButtonMessageToFrame : MonoBehaviour
    {
        /// <summary>
        /// The message to send
        /// </summary>

        public string message;

        public SendMessageOptions sendMessageOptions;

        protected void OnClick ()
        {
            // sendMessageOptions decides whether a frame with no matching method raises an error.
            Vellatix.Gui.UI.instance.currentFrame.SendMessage(message, sendMessageOptions);
        }
    }
}
