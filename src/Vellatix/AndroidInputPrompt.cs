/*
 * Shows a native text-entry prompt through VellatixCommonWrapper and lets a coroutine wait for the
 * answer. The constructor hooks the common prompt events. ShowInputPrompt clears the flags, opens
 * the prompt and yields every 0.1 s until either handler sets _callbackReturned. After that,
 * GetUserText gives the text and whether it was confirmed.
 */
using System.Collections;
using Vellatix.Gui;
using UnityEngine;

namespace Vellatix
{
    public class AndroidInputPrompt : IInputPrompt
    {
        private bool _callbackReturned;
        private string _userText;
        private bool _succeed;

        public AndroidInputPrompt()
        {
            VellatixCommonEvents.PromptFinishedWithText += OnPromptFinished;
            VellatixCommonEvents.PromptCancelled += OnPromptCancelled;
        }

        public IEnumerator ShowInputPrompt(string title, string message, string initialText)
        {
            // _callbackReturned is cleared before the prompt opens, so the loop below waits for
            // this prompt's answer instead of ending at once because an earlier prompt already
            // answered.
            _succeed = false;
            _callbackReturned = false;
            VellatixCommonWrapper.ShowAlertPrompt(title, message, string.Empty,
                initialText, LanguageUtils.Localize("ok"),
                LanguageUtils.Localize("cancel"));

            while (!_callbackReturned)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }

        private void OnPromptFinished(string userText)
        {
            _userText = userText;
            _callbackReturned = true;
            _succeed = true;
        }

        private void OnPromptCancelled()
        {
            _userText = string.Empty;
            _callbackReturned = true;
            _succeed = false;
        }

        /// <summary>
        /// Returns false with an empty string after a cancel, and false with a null string if no
        /// prompt has answered yet.
        /// </summary>
        public bool GetUserText(out string userText)
        {
            userText = _userText;
            return _succeed;
        }
    }
}
