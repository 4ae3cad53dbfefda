/*
 * Drives the knockout finish screen's buttons. OnShow stops EveryplayController, restores time
 * scale and hides the claim, next and revenge buttons until M_UpdateNextButton decides which to
 * show. Back and Next return to the knockouts frame. Claim clears the frame stack and opens the
 * profile, and Revenge hands the current Knockout to UIHelper.RevengeKnockout.
 */
using Vellatix;
using Vellatix.Gui;
using Vellatix.Social;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIKnockoutFinish : MonoBehaviour
    {
        [SerializeField] AudioClip[] _goods;
        [SerializeField] AudioClip[] _bads;

        [SerializeField] UILabel _timeLabel;
        [SerializeField] UILabel _bestTimeLabel;
        [SerializeField] UILabel _moneyLabel;
        
        [SerializeField] UITexture _opponentAvatar;
        [SerializeField] UITexture _opponentFlag;
        [SerializeField] UILabel _opponentName;

        [SerializeField] Vellatix.Gui.UIFrameInfo _bikeShop;
        [SerializeField] GameObject _timeUp;
        [SerializeField] GameObject _timeDown;
        [SerializeField] UISocialShare _socialShare;
        [SerializeField] Vellatix.Gui.UIFrameInfo _knockouts;
        [SerializeField] Vellatix.Gui.UIFrameInfo _profile;
        [SerializeField] GameObject _claim;
        [SerializeField] GameObject _next;

        [SerializeField] GameObject _revengeButton;

        public void OnShow()
        {
            EveryplayController.Stop();
            Time.timeScale = 1;
            // All three start hidden, so none appears until M_UpdateNextButton is called.
            _claim.SetActive(false);
            _next.SetActive(false);
            _revengeButton.SetActive(false);
        }

        public void PressNext()
        {
            PressBack();
        }

        public void PressBack()
        {
            UIHelper.instance.CheckBetweenLevelsStuff(() => _knockouts.ShowOnScene("_Main"));
        }

        void G_Claim()
        {
            UIHelper.instance.CheckBetweenLevelsStuff(()=>
            {
                Vellatix.Gui.UI.instance.CleanFrameStack();
                _profile.ShowOnScene("_Main");
            });
        }

        public void M_UpdateNextButton(bool showClaim)
        {
            var knockout = (Ride.concreteRide.context as Knockout);
            // Claim and Next are mutually exclusive: showClaim true shows only claim, false shows
            // only next. Revenge additionally needs both knockout.canRevenge and
            // Config.abRevengeAvailable to be true.
            _claim.SetActive(showClaim);
            _next.SetActive(!showClaim);
		    _revengeButton.SetActive(knockout.canRevenge && Config.abRevengeAvailable);
        }

		public void G_Revenge()
		{
			var knockout = (Ride.concreteRide.context as Knockout);
		    UIHelper.RevengeKnockout(knockout, () => { }, true);
		}
    }
}
