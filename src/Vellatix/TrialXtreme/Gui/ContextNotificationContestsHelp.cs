/*
 * Shows the contests tutorial hint as a unified message with ok and back buttons. Unlike the
 * restriction notices, it passes true as the last Init argument. This object is moved under the
 * clone, and the answer handler receives the player's choice; arg is ignored.
 */
using System;
using Vellatix.Gui;
using Vellatix.TrialXtreme.Analytics;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class ContextNotificationContestsHelp : UIContextNotificationBase
    {
        [SerializeField]
        private UIContextUnifiedMessage _contextMessageSource;
        private UIContextUnifiedMessage _contextNotification;

        public override void Init(UIFrame frame, Action<bool> answerHandler, object arg)
        {
            _contextNotification = _contextMessageSource.Clone(transform.parent);
            _contextNotification.transform.ResetPRS();
            transform.parent = _contextNotification.transform;
            _contextNotification.Init(frame, answerHandler,
                LanguageUtils.Localize("tutorialHintContestsHeader"), LanguageUtils.Localize("ok"),
                LanguageUtils.Localize("back"), true);
        }
    }
}
