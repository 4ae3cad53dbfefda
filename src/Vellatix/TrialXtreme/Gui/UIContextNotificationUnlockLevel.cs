/*
 * Builds an unlock-level prompt on top of the UIContextUnifiedMessage on the same GameObject. It
 * shows a coin price, and picks the ads label and button state from video-ad availability. G_Back
 * later destroys that GameObject and brings back the frame that Init received. Init must run
 * before G_Back, because G_Back reads both fields that Init sets.
 */
using UnityEngine;
using Vellatix.Gui;
using System;
namespace Vellatix.TrialXtreme.Gui
{
    public class UIContextNotificationUnlockLevel : UIContextNotificationBase
    {
        [SerializeField]
        UILabel _coinsLabel;
        [SerializeField]
        UILabel _adsLabel;
        [SerializeField]
        UIButton _adsButton;

        UIContextUnifiedMessage _contextNotification;

        UIFrame _currentFrame;

        public override void Init(UIFrame frame, Action<bool> answerHandler, object arg)
        {
            _currentFrame = frame;
            _contextNotification = GetComponent<UIContextUnifiedMessage>();
            _contextNotification.Init(frame, answerHandler, string.Empty, string.Empty, string.Empty, false);
            // arg must be a boxed int, because this unboxing cast throws for null or for any other
            // type.
            int price = (int)arg;
            _coinsLabel.text = StringUtils.FormatPrice(price);

            // When skip-level video is unavailable, the ads button's enabled state follows
            // restart-tournament availability and the label switches to the no-ads text. Otherwise
            // the button keeps whatever state it already had.
            if (!VideoAdsController.IsSkipLevelAvailable) {
                _adsButton.isEnabled = VideoAdsController.IsRestartTournamentAvailable;
                _adsLabel.text = LanguageUtils.Localize("UnlockLevel_noAds");
            } else {
                _adsLabel.text = LanguageUtils.Localize("priceAds");
            }
        }
		
		public void G_Back()
		{
            _contextNotification.gameObject.SetActive(false);
            GameObject.Destroy(_contextNotification.gameObject);

            // Unity's bool conversion makes this true when the frame was destroyed or never set,
            // so the frame is only reactivated while it still exists.
            if (!_currentFrame) {
                Debug.LogError("UIContextNotificationUnlockLevel handling back arfter invoking frame been destroyed");
                return;
            }

            _currentFrame.gameObject.SetActive(true);
            _currentFrame.ShowContext(true);
		}
    }
}
