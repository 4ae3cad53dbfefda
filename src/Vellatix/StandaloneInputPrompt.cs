/*
 * Provides the same wait-for-answer text prompt with an in-game UIContextInputBox instead of a
 * native dialog. ShowInputPrompt resets the flags, shows the box and yields every 0.1 s. The box's
 * static enterTextComplete and enterTextCancel events then hide it and set the result that
 * GetUserText reports.
 */
using System.Collections;
using Vellatix.Gui;
using UnityEngine;

namespace Vellatix
{
    public class StandaloneInputPrompt : IInputPrompt
    {
        private const string _inputBoxContextName = "ContextInputBox";
        /// <summary>
        /// Both fields are static, so the context item and the box built from its prefab are loaded
        /// once and then shared by every instance and every later prompt.
        /// </summary>
        private static UIContextItemInfo _contextInfo;
        private static UIContextInputBox _inboxBox;
        private bool _callbackReturned;
        private string _userText;
        private bool _succeed;

        public StandaloneInputPrompt()
        {
            UIContextInputBox.enterTextComplete += OnPromptFinished;
            UIContextInputBox.enterTextCancel += OnPromptCancelled;
        }

        public IEnumerator ShowInputPrompt(string title, string message, string initialText)
        {
            _succeed = false;
            _callbackReturned = false;
            ShowInputBox(title, message, initialText);

            while (!_callbackReturned)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }

        private void OnPromptFinished(string userText)
        {
            _userText = userText;
            // The box is hidden before _callbackReturned is set, so it is already gone when the
            // waiting coroutine next checks the flag and finishes.
            HideInputBox();
            _callbackReturned = true;
            _succeed = true;
        }

        private void OnPromptCancelled()
        {
            _userText = string.Empty;
            HideInputBox();
            _callbackReturned = true;
            _succeed = false;
        }

        public bool GetUserText(out string userText)
        {
            userText = _userText;
            return _succeed;
        }

        public static void HideInputBox()
        {
            if (_inboxBox == null)
                return;
            _inboxBox.gameObject.SetActive(false);
        }

        public static void ShowInputBox(string title, string message, string initialText)
        {
            if (_contextInfo == null)
                _contextInfo = Assets.GetItem<UIContextItemInfo>(_inputBoxContextName);
            // The box is cloned under UI.instance's transform only on first use. Later calls just
            // reactivate the same box and call Init with the new title, message and initial text.
            if (_inboxBox == null)
            {
                if (_inboxBox == null)
                    _inboxBox = _contextInfo.Load<UIContextInputBox>("prefab").Clone(UI.instance.transform);
                _inboxBox.transform.localScale = Vector3.one;
            }
            _inboxBox.gameObject.SetActive(true);
            _inboxBox.Init(title, message, initialText);
        }
    }
}
