/*
 * Drives the finish screen of a hard duel. OnShow reads the current ride, plays a victory or
 * defeat sound, shows the matching win or lose label and subscribes to the HardRide result. When
 * the result arrives, RidePositionReceived fills the master counter and flag and starts the
 * finish-time animation. PressNext and PressBack both return to the _Main scene.
 */
using System.Collections;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIHardDuelFinish : MonoBehaviour
    {
        [SerializeField]
        private AudioClip[] _goods;
        [SerializeField]
        private AudioClip[] _bads;
        [SerializeField]
        private UILabel _timeLabel;
        [SerializeField]
        private UILabel _timeDiffLabel;
        [SerializeField]
        private UIButton restart;
        [SerializeField]
        private GameObject restartIcon;
        [SerializeField]
        private GameObject restartCounterWidgets;
        [SerializeField]
        private UILabel restartCounter;

        [SerializeField]
        private UILabel _opponentTime;
        [SerializeField]
        private UILabel _opponentPosition;
        [SerializeField]
        private UIPlayerAvatar _playerAvatar;

        [SerializeField]
        private UILabel _positionLabel;
        [SerializeField]
        private GameObject _positionUp;
        [SerializeField]
        private GameObject _positionDown;
        [SerializeField]
        private GameObject _timeDiffPlus;
        [SerializeField]
        private GameObject _timeDiffMinus;

        [SerializeField]
        private UITweener _positionTweener;

        [SerializeField]
        private UILabel _winLabel;
        [SerializeField]
        private UILabel _loseLabel;

        [SerializeField]
        private UILabel _masterCounter;
        [SerializeField]
        private UILabel _masterCounterLongRead;
        [SerializeField]
        private UITexture _myFlag;

        private Ride _ride;
        private RideData _rideData;
        private IGhost _ghost;

        public void OnShow()
        {
            // Recording stops and the time scale goes back to 1, so the later scaled waits run at
            // normal speed whatever the ride left behind.
            EveryplayController.Stop();
            Time.timeScale = 1;
            _ride = Ride.instance;
            _rideData = _ride.GetData();
            _ghost = (Ride.concreteRide).ghost;

            // _ride must be set before this call, because updateState reads its state.
            updateState();
            _timeLabel.text = string.Empty;

            _positionTweener.enabled = false;

            // Any state other than Defeat counts as a win here, so exactly one of the two labels
            // is active.
            _winLabel.gameObject.SetActive(_ride.state != Ride.State.Defeat);
            _loseLabel.gameObject.SetActive(_ride.state == Ride.State.Defeat);

            HardRide hardRideData = (Ride.concreteRide as HardRide);
            if (hardRideData != null)
            {
                // Only a HardRide delivers the result. For any other ride the error is logged and
                // the result-driven labels are never filled.
                hardRideData.SubscribeResult(RidePositionReceived);
            }
            else
            {
                Debug.LogError("Error. No duel ride on UIHardDuelFinish.");
            }

            restart.gameObject.SetActive(false);
            UIHelper.CheckSuggestUnlockLevel((bool unlocked)=> { });
        }
        
        private void RidePositionReceived(RideResult rideResult)
        {
            // The result may arrive after this screen is destroyed; the Unity null check drops it
            // then.
            if (!this)
                return;
            
            UIHelper.instance.HandleRacesCount(null);
            
            StartCoroutine(C_RidepositionReceived(rideResult));
            
            // These labels are set right away, while the coroutine started above is still
            // animating the time.
            _masterCounter.text = StringUtils.FormatPrice(rideResult.masterCounter);
            _masterCounterLongRead.text = LanguageUtils.Localize("Hard_finishText", StringUtils.FormatPrice(rideResult.masterCounter));
            
            Texture2D flag = CountryDetection.instance.LoadFlag(GameServer.County);
            // The flag is shown only when it loaded and the texture has a material.
            if (flag != null && _myFlag.material != null)
            {
                _myFlag.gameObject.SetActive(true);
                _myFlag.SetTexture(flag);
            }
        }
        
        private IEnumerator C_RidepositionReceived(RideResult rideResult)
        {
            Debug.Log("Ride result received");
            // Counts the label up from 0 to the ride's distanceTime, formatting each value as a
            // race time, then pauses for 0.3 seconds.
            yield return StartCoroutine(UIRideFinish.AnimateLabelValue(_timeLabel, (too) => StringUtils.SecondsToRaceTimeString(too), 0, _ride.distanceTime, 1f, 0f));
            yield return new WaitForSeconds(0.3f);
        }
        
        private void updateState()
        {
            var state = _ride.state;
            if (state == Ride.State.Victory)
            {
                Sfx.PlayClipAtPoint(_goods, Camera.main.transform.position);
            }
            else if (state == Ride.State.Defeat)
            {
                Sfx.PlayClipAtPoint(_bads, Camera.main.transform.position);
            }
            else
            {
                // Any other state plays no sound and only logs an error.
                Debug.LogError("No victory state in duel...");
            }
        }

        public void Restart()
        {
            UIHelper.instance.RestartLevel();
        }

        public void PressNext()
        {
            Vellatix.Gui.UI.instance.currentFrame.BackOnScene("_Main");
        }

        public void PressBack()
        {
            Vellatix.Gui.UI.instance.currentFrame.BackOnScene("_Main");
        }
    }
}
