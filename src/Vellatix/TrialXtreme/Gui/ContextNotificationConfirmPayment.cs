/*
 * Asks the player to confirm a coin payment by wrapping a cloned unified message around this
 * object. arg must hold a boxed int, which is the price written into _coinsLabel; the cast throws
 * for any other value. The clone gets the confirmation text and the caller's answer handler.
 */
using System;
using Vellatix.Gui;
using Vellatix.TrialXtreme.Analytics;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class ContextNotificationConfirmPayment : UIContextNotificationBase
    {
        [SerializeField]
        private UIContextUnifiedMessage _contextMessageSource;
        [SerializeField]
        private UILabel _coinsLabel;
        private UIContextUnifiedMessage _contextNotification;

        public override void Init(UIFrame frame, Action<bool> answerHandler, object arg)
        {
            _contextNotification = _contextMessageSource.Clone(transform.parent);
            _contextNotification.transform.ResetPRS();
            transform.parent = _contextNotification.transform;
            _coinsLabel.text = StringUtils.FormatPrice((int)arg);
            _contextNotification.Init(frame, answerHandler,
                LanguageUtils.Localize("ContestScores_watchShadowConfirm"),
                false);
        }
    }
}
