/*
 * Notification shown over a frame to announce a league change. Init stores the invoking frame and
 * the answer handler, and waits one frame before filling in the league icon and name from Config.
 * A Yes tap or Escape destroys the notification, re-shows the invoking frame and reports true to
 * the handler.
 */
using System;
using System.Collections;
using Vellatix.Gui;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIRelegationNotification : UIContextNotificationBase
    {
        [SerializeField]
        private UILabel _nextLeagueName;
        [SerializeField]
        private UILeagueIcon _leagueIcon;

        private UIFrame _currentFrame;
        private Action<bool> _answerHandler;

        /// <summary>
        /// Checks Escape only at the moment it is called.
        /// </summary>
        private void G_Escape()
        {
            if (Input.GetKeyDown(KeyCode.Escape)) {
                HandleAnswer();
            }
        }

        public override void Init(UIFrame frame, Action<bool> answerHandler, object arg)
        {
            _currentFrame = frame;
            _answerHandler = answerHandler;
            StartCoroutine(DelayedInit());
        }

        private IEnumerator DelayedInit()
        {
            // Waiting one frame delays reading Config until after Init returns.
            yield return null;
            _leagueIcon.Init(Config.league, 0, Config.rating, Config.levelCups);
            _nextLeagueName.text = Config.league.GetName();
        }

        public void G_Yes()
        {
            HandleAnswer();
        }

        private void HandleAnswer()
        {
            // Unity's overloaded bool check is false once this component has been destroyed.
            if (!this) {
                Debug.LogError("UIRelegationNotification handling answer arfter been destroyed");
                return;
            }
            // Destroy takes effect at frame end, so deactivating first hides the notification
            // immediately.
            gameObject.SetActive(false);
            Destroy(gameObject);
            if (!_currentFrame) {
                Debug.LogError("UIRelegationNotification handling answer arfter invoking frame been destroyed");
                return;
            }
            // The invoking frame is reactivated, and its context shown, before the handler is told
            // the answer.
            _currentFrame.gameObject.SetActive(true);
            _currentFrame.ShowContext(true);
            if (_answerHandler != null) {
                _answerHandler(true);
            }
        }
    }
}
