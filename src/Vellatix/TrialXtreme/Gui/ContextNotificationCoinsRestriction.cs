/*
 * Shows a not-enough-money notice with buy and back buttons. It clones a unified message and moves
 * this component's object inside the clone. The clone receives the frame and the answer handler,
 * so the player's choice goes straight to the caller; arg is not read.
 */
using System;
using Vellatix.Gui;
using Vellatix.TrialXtreme.Analytics;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class ContextNotificationCoinsRestriction : UIContextNotificationBase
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
                LanguageUtils.Localize("NotEnoughMoneySimple"),LanguageUtils.Localize("buy"), LanguageUtils.Localize("back"), false);
        }
    }
}
