/*
 * Pause menu for a ride. OnShow freezes game time and audio and prepares the restart button
 * through UIHelper with its counter, ad and price widgets, and it hides exit while the tutorial is
 * pending. Exit and restart both stop recording and send OnExit to the current frame before
 * handing off to UIHelper; exit picks its destination from the type of the running ride. Continue
 * and the crash button both call UIHelper's Continue.
 */
using UnityEngine;

namespace Vellatix
{
    namespace TrialXtreme
    {
        namespace Gui
        {
            public class UIRidePause : MonoBehaviour
            {
                [SerializeField]
                UIButton restart, exit;

                [SerializeField]
                GameObject restartIcon;
                [SerializeField]
                GameObject restartCounterWidgets;
                [SerializeField]
                UILabel restartCounter;
                [SerializeField]
                GameObject restartForAdsIcon;

                [SerializeField]
                GameObject _gumblerRestartPrice;
                [SerializeField]
                UILabel _gumblerRestartCurrency, _gumblerRestartCost, _gumblerRestartFree;

                void OnApplicationFocus(bool inFocus)
                {
                    // Both focus gain and focus loss keep audio paused, as does an application
                    // pause, so sound comes back only when other code unpauses it.
                    AudioListener.pause = true;
                }

                void OnApplicationPause(bool isPaused)
                {
                    AudioListener.pause = true;
                }

                void OnShow()
                {
                    Time.timeScale = 0;
                    AudioListener.pause = true;
                    UIHelper.ActivateRestartCounter(restart.gameObject, restartIcon, restartCounterWidgets, restartCounter, restartForAdsIcon, _gumblerRestartPrice, _gumblerRestartCurrency, _gumblerRestartCost, _gumblerRestartFree);
                    exit.gameObject.SetActive(!Config.needShowTutorial);
                }

                void G_GetMoreGames()
                {
                    UIHelper.instance.HandleGmg();
                }

                void Exit()
                {
                    ProcessExit();
                }
				
                void ProcessExit()
                {
                    EveryplayController.Stop();

                    // OnExit is sent before navigation, so it reaches the frame while that frame
                    // is still current.
                    Vellatix.Gui.UI.instance.currentFrame.SendMessageToContext("OnExit", null);

                    // Ride types are tested in this order; any other ride returns to the pack
                    // screen.
                    if (Ride.concreteRide is ViewContestShadowRide)
                        UIHelper.instance.ExitToContests();
                    else if (Ride.concreteRide is KnockoutTrainingRide)
                        UIHelper.instance.ExitToKnockout();
                    else if (Ride.concreteRide is BikeTestingRide)
                        UIHelper.instance.ExitToChangeMoto();
                    else if (Ride.concreteRide is LevelTestingRide)
                        UIHelper.instance.ExitToPackageShop();
                    else
                        UIHelper.instance.ExitToPack();
                }

                void RestartInternal()
                {
                    EveryplayController.Stop();

                    Vellatix.Gui.UI.instance.currentFrame.SendMessageToContext("OnExit", null);

                    UIHelper.instance.RestartLevel();
                }
                
                void Restart()
                {
                    // When restarting needs an ad, pause-time ads are turned off first and the
                    // level restarts only from the video's success callback; on failure a
                    // localized message is shown and nothing restarts.
                    if (UIHelper.CheckRestartForAds())
                    {
                        AdsHelper.DisableShowOnPauseTemporarily();
                        VideoAdsController.ShowRestartLevelVideo(
                            RestartInternal,
                            () =>
                            {
                                Vellatix.Gui.UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("adsFailed"), null);
                            }
                        );
                    }
                    else
                    {
                        RestartInternal();
                    }
                }
                
                void Continue()
                {
                    UIHelper.instance.Continue();
                }

                void G_Crash()
                {
                    // Continue runs before KillRider, the same call the plain continue button
                    // makes.
                    UIHelper.instance.Continue();
                    Ride.instance.KillRider();
                }

                void G_TakePhoto()
                {
                    Debug.LogError("G_TakePhoto not implemented");
                }
            }
        }
    }
}
