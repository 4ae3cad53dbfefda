/*
 * On click, fires a UIHelper navigation event for PressNext or PressBack, then sends the message
 * name to the UI's current frame. An exception from the helper is logged, and the frame message is
 * still sent.
 */
using System;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIPressNavigateToFrame : MonoBehaviour
    {
        public enum NavigateMessage
        {
            PressNext,
            PressBack,
            /// <summary>
            /// Back has no helper event and reaches the frame only as a message.
            /// </summary>
            Back,
        }

        public NavigateMessage message;

        public SendMessageOptions sendMessageOptions;

        protected void OnClick()
        {
            try
            {
                InvokeUINavigateMethod();
            }
            catch (Exception ex)
            {
                Debug.LogError( string.Format( "Exception on press next: {0}", ex.Message ) );
            }

            // The enum member name is the method name SendMessage calls on the frame. For example,
            // PressNext calls a method named PressNext.
            Vellatix.Gui.UI.instance.currentFrame.SendMessage( message.ToString(), sendMessageOptions );
        }

        private void InvokeUINavigateMethod()
        {
            if ( message == NavigateMessage.PressBack ) {
                UIHelper.FireBack();
            } else if ( message == NavigateMessage.PressNext ) {
                UIHelper.FireNext();
            }
        }
    }
}
