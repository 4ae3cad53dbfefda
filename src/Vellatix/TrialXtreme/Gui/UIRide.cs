/*
 * Runs the in-ride HUD. Each frame it copies the on-screen trigger forces into RideInput, and two
 * looping coroutines poll the ride for elapsed time and progress. OnShow caches the current ride
 * and resets the controls, and OnEnable/OnDisable subscribe to and unsubscribe from Ride's static
 * events. When a ride finishes or fails, a stub frame is shown and, 3 seconds later, a result
 * frame is picked by testing Ride.concreteRide against each ride type. Tutorial hints are
 * GameObjects tagged "Hint", hidden by subtree; the tilt tutorial freezes time until the ride
 * reports the tilt is back to normal.
 */
using System.Collections;
using System.Collections.Generic;
using Vellatix;
using Vellatix.Gui;
using Vellatix.Social;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
  public class UIRide : MonoBehaviour
  {
    [SerializeField] private UILabel _time;
    [SerializeField] private UIRideProgress _progress;
    [SerializeField] private UIButton restart;
    [SerializeField] private GameObject restartIcon;
    [SerializeField] private GameObject restartCounterWidgets;
    [SerializeField] private UILabel restartCounter;
    [SerializeField] private GameObject restartForAdsIcon;
    [SerializeField] private UIButton pauseButton;

    /// <summary>
    /// Stub frames cover the 3-second wait after a finish or crash, before the result frame is
    /// chosen.
    /// </summary>
    [SerializeField] private UIFrameInfo _uiBlankStub;
    [SerializeField] private UIFrameInfo _uiBlankStubCrash;
    [SerializeField] private UIFrameInfo _uiFail;
    [SerializeField] private UIFrameInfo _uiRideFinish;
    [SerializeField] private UIFrameInfo _uiDuelFinish;
    [SerializeField] private UIFrameInfo _uiLeaderboardFinish;
    [SerializeField] private UIFrameInfo _uiDuelTrainingFinish;

    [SerializeField] private UIFrameInfo _uiKnockoutFinish;
    [SerializeField] private UIFrameInfo _uiKnockoutFastFinish;
    [SerializeField] private UIFrameInfo _uiContestFinish;
    [SerializeField] private UIFrameInfo _uiViewShadowFinish;

    [SerializeField] private UIFrameInfo _knockoutFail;
    [SerializeField] private UIFrameInfo _contestFail;

    [SerializeField] private UIFrameInfo _uiKnockoutPause;
    [SerializeField] private UIFrameInfo _uiContestPause;
    [SerializeField] private UIFrameInfo _uiPause;
    [SerializeField] private UIFrameInfo _uiViewShadowPause;

    /// <summary>
    /// The force of each trigger is copied into RideInput every frame by Update.
    /// </summary>
    [SerializeField] private UIButtonTrigger _throttleTrigger;
    [SerializeField] private UIButtonTrigger _brakeTrigger;

    [SerializeField] private UIButtonTrigger _tiltRightTrigger;
    [SerializeField] private UIButtonTrigger _tiltLeftTrigger;
    [SerializeField] private UIButtonTrigger _jumpTrigger;
    [SerializeField] private UIHintAnimation _tiltLeftHint;
    [SerializeField] private UIHintAnimation _tiltRightHint;

    private bool _tutorialVisible = true;

    [SerializeField] private AudioClip[] _crowdGoods;
    [SerializeField] private AudioClip[] _crowdBads;

    [SerializeField] private UIPlayerAvatar _opponentAvatar;
    [SerializeField] private GameObject _gumblerRestartPrice;
    [SerializeField] private UILabel _gumblerRestartCurrency;
    [SerializeField] private UILabel _gumblerRestartCost;
    [SerializeField] private UILabel _gumblerRestartFree;

    protected void OnShow()
    {
      // The shown flag is stored only in the message callback, so the intro appears again on later
      // shows until that callback has run.
      if (Config.needShowTutorial && !Registry.settings.GetBool("tutorial_DonnaFirsTime_shown"))
        UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("tutorialHint_intro"), () => { Registry.settings.Set("tutorial_DonnaFirsTime_shown", true); });

      // Cached so the polling coroutines and C_RideFinished use this ride, falling back to
      // Ride.instance only while it is null.
      _ride = Ride.instance;
      isFailed = false;
      // Called directly rather than through an event; it starts the time and progress polling
      // coroutines for this show.
      rideStarted(_ride);
      _progress.InitializeCheckpoints(Ride.instance.checkpoints);

      RideData myData = _ride.GetData();
      // Avatar loading is asynchronous; `if (this)` uses Unity's destroyed-object check so a late
      // callback does nothing after this component is gone.
      SocialManager.GetAvatar(delegate (Texture2D playerAvatar)
      {
        if (this)
          _progress.InitializePlayerPortrait(playerAvatar);
      });
      SocialManager.GetAvatar(myData.opponentIds, delegate (Texture2D opponentAvatar)
      {
        if (this)
          _progress.InitializeOpponentPortrait(opponentAvatar);
      });


      // A ViewShadowRide passes -1 as the player value here; other rides pass distanceProgress.
      _progress.UpdatePlayer((Ride.concreteRide is ViewShadowRide)? -1f : _ride.distanceProgress);
      _progress.UpdateOpponent(_ride.opponentProgress);

      // The opponent widget is optional; its name, flag, league and id come from the ghost of the
      // concrete ride.
      if (_opponentAvatar)
      {
        Texture2D flag = CountryDetection.instance.LoadFlag(Ride.concreteRide.ghost.country);
        _opponentAvatar.Init(myData.opponentName, flag, Ride.concreteRide.ghost.league, Ride.concreteRide.ghost.playerId);
        SocialManager.GetAvatar(Ride.concreteRide.ghost.playerIds, delegate (Texture2D tex)
        {
          if (!this)
            return;
          _opponentAvatar.UpdateAvatar(tex);
        });
      }

      // Clears pressed state left from an earlier ride, so checkTutorial and the forces start from
      // released buttons.
      _throttleTrigger.pressed = false;
      _brakeTrigger.pressed = false;
      _tiltRightTrigger.pressed = false;
      _tiltLeftTrigger.pressed = false;
      _jumpTrigger.pressed = false;

      // Tilt hints start hidden and are only shown by RideOnTiltTooHigh.
      _tiltLeftHint.gameObject.SetActive(false);
      _tiltRightHint.gameObject.SetActive(false);

      // In accelerometer mode the tilt buttons are hidden and jump moves to JumpPosAccel. In
      // button mode the hint objects are destroyed, which is why the tilt handlers test the hint
      // references before using them.
      if (Config.useAccelerometer)
      {
        _tiltLeftTrigger.gameObject.SetActive(false);
        _tiltRightTrigger.gameObject.SetActive(false);

        _jumpTrigger.transform.localPosition = JumpPosAccel.localPosition;
      }
      else
      {
        Destroy(_tiltLeftHint.gameObject);
        Destroy(_tiltRightHint.gameObject);

        _tiltLeftTrigger.gameObject.SetActive(true);
        _tiltRightTrigger.gameObject.SetActive(true);

        _jumpTrigger.transform.localPosition = JumpPosButtons.localPosition;
      }

      updateRestartState();

      // The flag is read before it is set, so only the first show keeps the hints; on later shows,
      // every hint under this transform is hidden at once.
      if (Registry.settings.GetBool("ride_tutorial_shown1"))
        hideTutorial(transform);
      Registry.settings.Set("ride_tutorial_shown1", true);


      // Regardless of that flag, the pause and progress hints are hidden 5 seconds after the show.
      StartCoroutine(hideNonButtonTutorial());
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so while the tilt tutorial holds timeScale at 0 this delay
    /// does not advance.
    /// </summary>
    private IEnumerator hideNonButtonTutorial()
    {
      yield return new WaitForSeconds(5);
      hideTutorial(pauseButton.transform);
      hideTutorial(_progress.transform);
    }

    /// <summary>
    /// GetComponentsInChildren includes the root itself, so a root tagged "Hint" is deactivated
    /// too.
    /// </summary>
    private void hideTutorial(Transform root)
    {
      _tutorialVisible = false;
      root.GetComponentsInChildren<Transform>().Where(t => t.gameObject.tag == "Hint").ForEach(t => t.gameObject.SetActive(false));
    }

    /// <summary>
    /// Restart button, counter, ad icon and price widgets are all set by UIHelper; this runs on
    /// show, after a restart, at the end of the tilt tutorial and when a ride is created.
    /// </summary>
    private void updateRestartState()
    {
      UIHelper.ActivateRestartCounter(restart.gameObject, restartIcon, restartCounterWidgets, restartCounter, restartForAdsIcon, _gumblerRestartPrice, _gumblerRestartCurrency, _gumblerRestartCost, _gumblerRestartFree);
    }


    /// <summary>
    /// Ride's events are static, so each subscription must be matched by the removal in OnDisable.
    /// </summary>
    private void OnEnable()
    {
      Ride.rideFailed += rideFailed;
      Ride.rideFinished += rideFinished;
      Ride.tiltTooHigh += RideOnTiltTooHigh;
      Ride.tiltReturnedToNormal += RideOnTiltReturnedToNormal;
      Ride.rideCreated += OnRideCreated;
    }

    private void OnDisable()
    {
      Ride.rideFailed -= rideFailed;
      Ride.rideFinished -= rideFinished;
      Ride.tiltTooHigh -= RideOnTiltTooHigh;
      Ride.tiltReturnedToNormal -= RideOnTiltReturnedToNormal;
      Ride.rideCreated -= OnRideCreated;

      // Zeroing the five keys stops the ride from keeping the last forces Update wrote while this
      // HUD was active.
      RideInput.SetKey("throttle", 0);
      RideInput.SetKey("brake", 0);
      RideInput.SetKey("tiltLeft", 0);
      RideInput.SetKey("tiltRight", 0);
      RideInput.SetKey("jump", 0);
    }

    private bool _tutorialTiltHidden = false;

    /// <summary>
    /// Undoes the freeze from RideOnTiltTooHigh, once per component. It only acts after
    /// tutorial_tilt_shown has been saved by that message's callback, so the game stays frozen
    /// until both the message is confirmed and the tilt is back to normal. The restart button is
    /// not re-enabled directly; updateRestartState decides it.
    /// </summary>
    private void RideOnTiltReturnedToNormal(Ride ride)
    {
      if ((!Registry.settings.GetBool("tutorial_tilt_shown")) || _tutorialTiltHidden)
        return;

      _tutorialTiltHidden = true;

      Time.timeScale = 1;
      AudioListener.pause = false;

      if (_tiltRightHint)
        _tiltRightHint.gameObject.SetActive(false);
      if (_tiltLeftHint)
        _tiltLeftHint.gameObject.SetActive(false);

      UIHintAnimation hintAnimation = _tiltRightTrigger.GetComponent<UIHintAnimation>();
      if(hintAnimation)
        hintAnimation.enabled = false;

      hintAnimation = _tiltLeftTrigger.GetComponent<UIHintAnimation>();
      if (hintAnimation)
        hintAnimation.enabled = false;

      pauseButton.gameObject.SetActive(true);
      updateRestartState();
    }


    private bool _tutorialTiltDonnaShown = false;

    /// <summary>
    /// Shows the tilt tutorial at most once per component. It needs needShowTutorial set and the
    /// tutorial not yet saved as shown. It stops time and audio, shows and animates the hint on the
    /// side given by needTurnRight, and hides pause and restart until RideOnTiltReturnedToNormal.
    /// </summary>
    private void RideOnTiltTooHigh(Ride ride, bool needTurnRight)
    {
      if (Registry.settings.GetBool("tutorial_tilt_shown") || _tutorialTiltDonnaShown)
        return;

      if(!Config.needShowTutorial)
        return;

      _tutorialTiltDonnaShown = true;

      UI.instance.ShowUnifiedMessage(Config.useAccelerometer ? LanguageUtils.Localize("tutorialTiltDonnaAcc") : LanguageUtils.Localize("tutorialTiltDonnaArrows"), () => { Registry.settings.Set("tutorial_tilt_shown", true); });

      Time.timeScale = 0;
      AudioListener.pause = true;

      if (needTurnRight)
      {
        if (_tiltRightHint)
          _tiltRightHint.gameObject.SetActive(true);
        UIHintAnimation hintAnimation = _tiltRightTrigger.GetComponent<UIHintAnimation>();
        if (hintAnimation)
          hintAnimation.enabled = true;
      }
      else
      {
        if (_tiltLeftHint)
          _tiltLeftHint.gameObject.SetActive(true);
        UIHintAnimation hintAnimation = _tiltLeftTrigger.GetComponent<UIHintAnimation>();
        if (hintAnimation)
          hintAnimation.enabled = true;
      }

      pauseButton.gameObject.SetActive(false);
      restart.gameObject.SetActive(false);
    }

    /// <summary>
    /// The polling coroutines belong to this component. The start note runs on Ride.instance, so it
    /// is tied to the ride object instead.
    /// </summary>
    void rideStarted(Ride obj)
    {
      StartCoroutine(COUpdateText());
      StartCoroutine(COUpdateProgress());

      var note = obj.startNote;
      if (!string.IsNullOrEmpty(note))
      {
        Ride.instance.StartCoroutine(UIHelper.instance.ShowRideNote(obj.startPos, note));
      }
    }


    /// <summary>
    /// Runs on UI.instance so the sequence keeps going if this HUD is deactivated when another
    /// frame is shown.
    /// </summary>
    void rideFinished(Ride obj)
    {
      Debug.Log("Ride finished");

      Vellatix.Gui.UI.instance.StartCoroutine(C_RideFinished(obj));
    }

    /// <summary>
    /// A ViewShadowRide shows its frame at once, with no stub or delay.
    /// </summary>
    IEnumerator C_RideFinished(Ride obj)
    {
      if (Ride.concreteRide is ViewShadowRide)
      {
        _uiViewShadowFinish.Show();
        yield break;
      }

      _uiBlankStub.Show();

      yield return new WaitForSeconds(3);

      // A tutorial ride with a ghost counts as won when its time beats the ghost's, e.g. 41.2 <
      // 45.0 gives true.
      if (Ride.concreteRide is TutorialRide && Ride.concreteRide.ghost != null)
      {
        UIController.instance.FinishSecondRide(_ride.distanceTime < Ride.concreteRide.ghost.time);
        yield break;
      }
      else if (Config.needShowTutorial)
      {
        UIController.instance.FinishFirstRide();
        yield break;
      }

      // A ride type not in this chain leaves the stub frame showing.
      if (Ride.concreteRide is SingleRide)
        _uiRideFinish.Show();
      else if (Ride.concreteRide is DuelRide)
        _uiDuelFinish.Show();
      else if (Ride.concreteRide is LeaderboardRide)
        _uiLeaderboardFinish.Show();

      else if (Ride.concreteRide is TournamentRide)
        _uiContestFinish.Show();

      else if (Ride.concreteRide is KnockoutRide)

        _uiKnockoutFinish.Show();

      else if (Ride.concreteRide is DuelTrainingRide)
        _uiDuelTrainingFinish.Show();
    }

    void rideFailed(Ride obj)
    {
      Debug.Log("Ride failed");
      // Set before the crash sequence so OnApplicationPause does not open the pause frame over it;
      // OnRideCreated clears it.
      isFailed = true;
      Vellatix.Gui.UI.instance.StartCoroutine(coRideFailed(obj));
    }

    /// <summary>
    /// As with finishing, a ride type matched by none of these tests stays on the crash stub.
    /// </summary>
    IEnumerator coRideFailed(Ride obj)
    {
      _uiBlankStubCrash.Show();

      yield return new WaitForSeconds(3);

      if (Ride.concreteRide is SingleRide || Ride.concreteRide is DuelRide || Ride.concreteRide is DuelTrainingRide || Ride.concreteRide is LeaderboardRide)
      {
        Vellatix.Gui.UI.instance.Show(_uiFail);
        yield break;
      }

      if (Ride.concreteRide is KnockoutRide)
      {
        Vellatix.Gui.UI.instance.Show(_knockoutFail);
        yield break;
      }

      if (Ride.concreteRide is TournamentRide)
      {
        Vellatix.Gui.UI.instance.Show(_contestFail);
        yield break;
      }
    }

    private bool isFailed;

    /// <summary>
    /// Opens the pause frame when the app is suspended mid-ride, unless the ride has failed.
    /// </summary>
    void OnApplicationPause(bool isPaused)
    {
      if (isPaused && !isFailed)
        Pause();
    }

    /// <summary>
    /// Updates the time label every 0.2 s for as long as the component runs its coroutines; Unity's
    /// object check skips a destroyed ride.
    /// </summary>
    IEnumerator COUpdateText()
    {
      while (true)
      {
        var ride = (_ride != null) ? _ride : Ride.instance;
        if (_time && ride)
        {
          _time.text = StringUtils.SecondsToString(ride.distanceTime);
        }
        yield return new WaitForSeconds(0.2f);
      }
    }

    /// <summary>
    /// Refreshes both progress markers every 0.1 s, so any value set once in OnShow is replaced on
    /// the next tick.
    /// </summary>
    IEnumerator COUpdateProgress()
    {
      while (true)
      {
        var ride = (_ride != null) ? _ride : Ride.instance;
        if (ride != null)
        {
          _progress.UpdatePlayer(ride.distanceProgress);
          _progress.UpdateOpponent(ride.opponentProgress);
        }
        yield return new WaitForSeconds(0.1f);
      }
    }

    /// <summary>
    /// Stops recording before the level restarts, then refreshes the restart widgets and hides
    /// every hint under this HUD.
    /// </summary>
    private void RestartInternal()
    {
      EveryplayController.Stop();
      Debug.Log("Ride restart");
      UIHelper.instance.RestartLevel();
      updateRestartState();
      hideTutorial(transform);
    }

    /// <summary>
    /// When CheckRestartForAds is true, the restart runs only from the video's success callback; if
    /// the video fails, only the "adsFailed" message is shown.
    /// </summary>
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
    /// The pause frame is picked by ride type; any hints still showing are hidden afterwards.
    /// </summary>
    private void Pause()
    {
      EveryplayController.Pause();
      Debug.Log("Ride pause");

      if(Ride.concreteRide is ViewShadowRide)
        Vellatix.Gui.UI.instance.Show(_uiViewShadowPause);

      if (Ride.concreteRide is SingleRide || Ride.concreteRide is DuelRide || Ride.concreteRide is DuelTrainingRide || Ride.concreteRide is LeaderboardRide)
        Vellatix.Gui.UI.instance.Show(_uiPause);

      else if (Ride.concreteRide is KnockoutRide)
        Vellatix.Gui.UI.instance.Show(_uiKnockoutPause);

      else if (Ride.concreteRide is TournamentRide)
        Vellatix.Gui.UI.instance.Show(_uiContestPause);

      hideTutorial(transform);
    }

    /// <summary>
    /// Acts once per trigger: the first pressed frame hides that trigger's hints and sets touched,
    /// so later presses skip it.
    /// </summary>
    private void checkTutorial(UIButtonTrigger t)
    {
      if (t.pressed && !t.touched)
      {
        hideTutorial(t.transform);
        t.touched = true;
      }
    }

    /// <summary>
    /// Tutorial checks run before the forces are written, once every frame.
    /// </summary>
    void Update()
    {
      checkTutorial(_throttleTrigger);
      checkTutorial(_brakeTrigger);
      checkTutorial(_tiltLeftTrigger);
      checkTutorial(_tiltRightTrigger);
      checkTutorial(_jumpTrigger);

      RideInput.SetKey("throttle", _throttleTrigger.force);
      RideInput.SetKey("brake", _brakeTrigger.force);
      RideInput.SetKey("tiltLeft", _tiltLeftTrigger.force);
      RideInput.SetKey("tiltRight", _tiltRightTrigger.force);
      RideInput.SetKey("jump", _jumpTrigger.force);
    }

    private Ride _ride;
    public Transform JumpPosAccel;
    public Transform JumpPosButtons;

    /// <summary>
    /// A new ride clears the failed state so app-pause works again, and refreshes the restart
    /// widgets for its counters.
    /// </summary>
    private void OnRideCreated(Ride ride)
    {
      isFailed = false;
      updateRestartState();
    }
  }
}
