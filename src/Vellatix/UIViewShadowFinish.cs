/*
 * Finish screen after watching a shadow ride. OnShow stops recording, restores normal time scale,
 * reads the ride's data and ghost, and fills the player card with the opponent's name and the
 * ghost's country flag and league. It then fetches the opponent's avatar and counts the time label
 * up to the ghost's time. The buttons restart the level, move on through levels or go back to the
 * "_Main" scene.
 */
using Vellatix.Gui;
using UnityEngine;

namespace Vellatix
{
    namespace TrialXtreme
    {
        namespace Gui
        {
            public class UIViewShadowFinish : MonoBehaviour
            {
                [SerializeField]
                AudioClip[] _goods;
                [SerializeField]
                AudioClip[] _bads;

                [SerializeField]
                UIPlayerAvatar _playerAvatar;
                [SerializeField]
                UILabel _timeLabel;

                Ride _ride;
                RideData _rideData;
                IGhost _ghost;
                
                public void OnShow()
                {
                    EveryplayController.Stop();
                    
                    // Restores the time scale of 1, which a paused ride leaves at 0, as
                    // UIRidePause.OnShow does.
                    Time.timeScale = 1f;

                    _ride = Ride.instance;
                    _rideData = _ride.GetData();
                    _ghost = Ride.concreteRide.ghost;

                    // The cast uses as and the result is used below without a null check, so the
                    // running ride must be a ViewShadowRide here.
                    ViewShadowRide shadow = Ride.concreteRide as ViewShadowRide;

                    Texture2D flag = CountryDetection.instance.LoadFlag(_ghost.country);
                    // No profile id is passed for the opponent; the avatar arrives later through
                    // UpdateAvatar.
                    _playerAvatar.Init(_rideData.opponentName, flag, shadow.ghost.league, null);
                    
                    Vellatix.Social.SocialManager.GetAvatar(
                        _rideData.opponentIds,
                        tex =>
                        {
                            if (!this)
                            {
                                return;
                            }

                            _playerAvatar.UpdateAvatar(tex);
                        }
                    );

                    // The label counts up from 0 to the ghost's time, formatted as seconds.
                    StartCoroutine(UIRideFinish.AnimateLabelValue(_timeLabel, StringUtils.SecondsToString, 0f, shadow.ghost.time, 0.5f, 0f));
                }
                
                public void Restart()
                {
                    UIHelper.instance.RestartLevel();
                }

                public void PressNext()
                {
                    UIHelper.instance.GoThroughLevels();
                }
                
                public void PressBack()
                {
                    UI.instance.currentFrame.BackOnScene("_Main");
                }
            }
        }
    }
}
