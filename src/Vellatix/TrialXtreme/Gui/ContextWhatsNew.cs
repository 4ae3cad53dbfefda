/*
 * Displays a what's-new notice with next and back buttons by wrapping a cloned unified message
 * around this object, so this object's content sits inside it. The message text passed to the
 * clone is empty, and arg is not read.
 */
using System;
using Vellatix.Gui;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class ContextWhatsNew : UIContextNotificationBase
    {
        [SerializeField]
        private UIContextUnifiedMessage _contextMessageSource;
        private UIContextUnifiedMessage _contextNotification;

        public override void Init(UIFrame frame, Action<bool> answerHandler, object arg)
        {
            _contextNotification = _contextMessageSource.Clone(transform.parent);
            _contextNotification.transform.ResetPRS();
            transform.parent = _contextNotification.transform;

            _contextNotification.Init(frame, answerHandler, string.Empty,
                LanguageUtils.Localize("next"), LanguageUtils.Localize("back"),true);
        }
    }

}
