/*
 * Handles the crash result frame. OnShow decides whether continue and exit are offered. Continue,
 * restart and exit each send OnExit to the current frame's context before handing off to UIHelper.
 * Restart follows the same ad-gated path as the HUD.
 */
using Vellatix;
using Vellatix.Gui;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
  public class UIRideFail : MonoBehaviour
  {
    [SerializeField] private UIButton restart;
    [SerializeField] private GameObject continueButton;
    [SerializeField] private UIButton exit;
    [SerializeField] private GameObject restartIcon;
    [SerializeField] private GameObject restartCounterWidgets;
    [SerializeField] private UILabel restartCounter;
    [SerializeField] private GameObject restartForAdsIcon;
    [SerializeField] private GameObject _gumblerRestartPrice;
    [SerializeField] private UILabel _gumblerRestartCurrency;
    [SerializeField] private UILabel _gumblerRestartCost;
    [SerializeField] private UILabel _gumblerRestartFree;

    void Start()
    {
      useGUILayout = false;
    }

    private void G_GetMoreGames()
    {
      UIHelper.instance.HandleGmg();
    }

    protected void OnShow()
    {
      EveryplayController.Pause();
      
      var leaderboardRide = Ride.concreteRide as LeaderboardRide;
      // Continue shows if a restart counter is active, a checkpoint exists or this is a
      // leaderboard ride, and a leaderboard ride must also pass CanContinue. Example: a duel with
      // Ride.lastCheckpoint set shows it. The call also refreshes the restart widgets.
      continueButton.SetActive((UIHelper.ActivateRestartCounter(restart.gameObject, restartIcon, restartCounterWidgets, restartCounter, 
        restartForAdsIcon, _gumblerRestartPrice, _gumblerRestartCurrency, _gumblerRestartCost, _gumblerRestartFree) 
        || Ride.lastCheckpoint != null || leaderboardRide != null) && (leaderboardRide == null || leaderboardRide.CanContinue()));
      
      // Exit is hidden while the tutorial is running.
      exit.gameObject.SetActive(!Config.needShowTutorial);
    }

    private void Continue()
    {
      Vellatix.Gui.UI.instance.currentFrame.SendMessageToContext("OnExit", null);
      UIHelper.instance.ContinueFromCheckpoint();
    }
    private void RestartInternal()
    {
      EveryplayController.Stop();
      Vellatix.Gui.UI.instance.currentFrame.SendMessageToContext("OnExit", null);
      UIHelper.instance.RestartLevel();
    }

    private void Restart()
    {
      if (UIHelper.CheckRestartForAds())
      {
        AdsHelper.DisableShowOnPauseTemporarily();
        VideoAdsController.ShowRestartLevelVideo(RestartInternal, () => UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("adsFailed"), null));
      }
      else
      {
        RestartInternal();
      }
    }

    /// <summary>
    /// The exit target depends on the ride type; any other ride type returns to the pack screen.
    /// </summary>
    private void Exit()
    {
      EveryplayController.Stop();
      Vellatix.Gui.UI.instance.currentFrame.SendMessageToContext("OnExit", null);
      if (Ride.concreteRide is KnockoutTrainingRide)
        UIHelper.instance.ExitToKnockout();
      else if (Ride.concreteRide is BikeTestingRide)
        UIHelper.instance.ExitToChangeMoto();
      else if (Ride.concreteRide is LevelTestingRide)
        UIHelper.instance.ExitToPackageShop();
      else
        UIHelper.instance.ExitToPack();
    }

    private void G_TakePhoto()
    {
      Debug.LogError("G_TakePhoto not implemented");
    }
  }
}
