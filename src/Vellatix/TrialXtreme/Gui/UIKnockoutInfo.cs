/*
 * Shows the three-round head-to-head card of a knockout duel: round times, totals, names, avatars,
 * flags, best times and a state title. OnShow opens it as a finish screen after a knockout ride
 * and subscribes to that ride, so the newly posted time is animated into place when it arrives.
 * OnShowArgs opens it as a plain info view of a selected duel. Both paths fill every label through
 * Init and then set the title through UpdateTitle, which on a finished duel plays the win or loss
 * sequence and asks the current frame to update its next button. Results come from an interleaved
 * list holding two times per round, and the lower time is coloured as the winner.
 */
#pragma warning disable 0168 // variable declared but not used.
#pragma warning disable 0219 // variable assigned but not used.
#pragma warning disable 0414 // variable assigned but not used.
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{
	public class UIKnockoutInfo : MonoBehaviour
	{
		[SerializeField]
		private List<UILabel> playerResultsLabels;
		[SerializeField]
		private List<UILabel> opponentResultsLabels;
		[SerializeField]
		private List<UILabel> roundLabels;
		[SerializeField]
		private List<UILabel> currentRoundLabels;
		[SerializeField]
		private List<GameObject> _timeWatingTweener;
		[SerializeField]
		private UILabel playerTotalLabel;
		[SerializeField]
		private UILabel opponentTotalLabel;
		[SerializeField]
		private UILabel playerNameLabel;
		[SerializeField]
		private UILabel opponentNameLabel;
		[SerializeField]
		private UITexture playerAvatar;
		[SerializeField]
		private UITexture opponentAvatar;
		[SerializeField]
		private UITexture playerFlagTexture;
		[SerializeField]
		private UITexture opponentFlagTexture;
		[SerializeField]
		private UIButton becomeFriends;
		[SerializeField]
		private UILabel _stateLabel;
		[SerializeField]
		private Animation _winAnimation;
		[SerializeField]
		private List<ParticleSystem> _winEffects;
		[SerializeField]
		private List<ParticleEmitter> _winEffectsEmminters;
		[SerializeField]
		private List<UITweener> _winEffectsTweeners;
		[SerializeField]
		private UILabel _playerBestTimeLabel;
		[SerializeField]
		private UILabel _opponentBestTimeLabel;
		[SerializeField]
		private UILabel _opponentBestTimeNoOpponentLabel;
		[SerializeField]
		private GameObject _playerBestTimeGameObject;
		[SerializeField]
		private GameObject _opponentBestTimeGameObject;
		[SerializeField]
		private GameObject _opponentBestTimeNoOpponentGameObject;
		[SerializeField]
		private Color _winColor = new Color32(16, 152, 41, 255);
		[SerializeField]
		private Color _looseColor = new Color32(194, 10, 0, 255);
		/// <summary>
		/// Duel being shown; C_AnimateResult replaces it when the ride's result finishes the duel.
		/// </summary>
		private Knockout _knockout;
		/// <summary>
		/// Summed by Init before the new ride result arrives; C_AnimateResult adds
		/// Ride.instance.distanceTime on top of the player total instead of storing the new sum.
		/// </summary>
		private float _playerTotalScore;
		private float _opponentTotalScore;
		/// <summary>
		/// True only when opened through OnShow as the finish screen, which makes UpdateTitle show
		/// round_completed until the duel is finished.
		/// </summary>
		private bool _finishScreen = false;
		
		private void Awake()
		{
			// The friend button starts hidden, and nothing in this class turns it back on.
			becomeFriends.gameObject.SetActive(false);
		}

		private void OnShow()
		{
			_finishScreen = true;
			// A selected duel while the current ride is not a knockout ride means the screen is
			// opened for viewing, so it takes the info path instead of waiting for a result.
			if(!(Ride.concreteRide is KnockoutRide) && Ride.selectedKnockout != null)
			{
				OnShowArgs(Ride.selectedKnockout);
				return;
			}
			_knockout = Ride.concreteRide.context as Knockout;
			Init();
			UpdateTitle();
			// Completed rounds, which is also the index of the round the new time will fill. For
			// example, 3 results give index 1, round two. Index 3 is switched on whatever the
			// round.
			int roundIndex = _knockout.raceResults.Count / 2;
			_timeWatingTweener[roundIndex].SetActive(true);
			_timeWatingTweener[3].SetActive(true);
			// The player's slot and total are blanked so that C_AnimateResult can count them up.
			playerResultsLabels[roundIndex].text = String.Empty;
			playerTotalLabel.text = String.Empty;
			KnockoutRide ride = Ride.concreteRide as KnockoutRide; 
			// The first callback animates the posted result. The second shows the expiry message
			// and, once it is dismissed, sets the lose text only if this component still exists
			// and is enabled; a destroyed Unity object tests false.
			ride.SubscribeResult(AnimateResult, () => UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("knockoutExpiredMessage"),()=>
			{
				if (this && enabled)
					_stateLabel.text = LanguageUtils.Localize("ULose");
			}));
		}

		private void OnShowArgs(System.Object knockoutObject)
		{
			// Info view, so UpdateTitle shows the turn state rather than round_completed. The cast
			// duel is also stored back as Ride.selectedKnockout.
			_finishScreen = false;
			_knockout = Ride.selectedKnockout = knockoutObject as Knockout;
			Init();
			UpdateTitle();
		}

		private void Init()
		{
			// Effects are reset first, so reopening the screen shows no particles left over from
			// an earlier win.
			PlayEffects(false);
			DisplayBestTime(_knockout);
			_playerTotalScore = 0;
			_opponentTotalScore = 0;
			// Two results per completed round. The round at this index gets the highlighted label
			// unless the duel is finished. For example, 3 results give 1, so round two is current;
			// 6 results give 3, so none of the three rounds is highlighted.
			var finnishedRounds =_knockout.raceResults.Count / 2;
			for(int i = 0; i < 3; ++i)
			{
				roundLabels[i].text = LanguageUtils.Localize("knockoutRound", i + 1);
				currentRoundLabels[i].text = LanguageUtils.Localize("knockoutRound", i + 1);
				roundLabels[i].gameObject.SetActive(i != finnishedRounds || _knockout.state == KnockoutState.Finished);
				currentRoundLabels[i].gameObject.SetActive(i == finnishedRounds && _knockout.state != KnockoutState.Finished);
				// Each round stores the first mover's time at 2i and the second mover's time at
				// 2i+1. For example, round i=1 with the player moving second gives player index 3
				// and opponent index 2.
				int playerIndex = i * 2 + (_knockout.myTurnIsFirst ? 0 : 1);
				int opponentIndex = i * 2 + (_knockout.myTurnIsFirst ? 1 : 0);
				// A missing time adds 0 to the total and shows the knockoutResultNone text.
				_playerTotalScore += _knockout.raceResults.Count > playerIndex ? _knockout.raceResults[playerIndex] : 0;
				_opponentTotalScore += _knockout.raceResults.Count > opponentIndex ? _knockout.raceResults[opponentIndex] : 0;
				playerResultsLabels[i].text = _knockout.raceResults.Count > playerIndex ? StringUtils.SecondsToString(_knockout.raceResults[playerIndex]) : LanguageUtils.Localize("knockoutResultNone");
				opponentResultsLabels[i].text = _knockout.raceResults.Count > opponentIndex ? StringUtils.SecondsToString(_knockout.raceResults[opponentIndex]) : LanguageUtils.Localize("knockoutResultNone");
				if(_knockout.raceResults.Count > playerIndex)
				{
					// The player is coloured as the winner when the opponent has no time yet or
					// the times tie. The opponent needs a strictly lower time, so a tie is green
					// for the player and red for the opponent.
					playerResultsLabels[i].color = _knockout.raceResults.Count <= opponentIndex || _knockout.raceResults[playerIndex] <= _knockout.raceResults[opponentIndex] ? _winColor : _looseColor;
				}
				else
				{
					playerResultsLabels[i].color = Color.white;
				}
				if(_knockout.raceResults.Count > opponentIndex)
				{
					opponentResultsLabels[i].color = _knockout.raceResults.Count <= playerIndex || _knockout.raceResults[opponentIndex] < _knockout.raceResults[playerIndex] ? _winColor : _looseColor;
				}
				else
				{
					opponentResultsLabels[i].color = Color.white;
				}
			}
			// The fourth label pair always starts in its static form; SetTotalLineActive swaps it
			// later.
			roundLabels[3].gameObject.SetActive(true);
			currentRoundLabels[3].gameObject.SetActive(false);
			playerTotalLabel.text = _playerTotalScore > 0 ? StringUtils.SecondsToString(_playerTotalScore) : LanguageUtils.Localize("knockoutResultNone"); ;
			opponentTotalLabel.text = _opponentTotalScore > 0 ? StringUtils.SecondsToString(_opponentTotalScore) : LanguageUtils.Localize("knockoutResultNone"); ;
			// With an even result count the totals are compared, and a tie goes to the player.
			// With an odd count only the first mover has posted in the open round, and that side
			// is shown as winning. For example, player first, 3 results and totals of 40 and 25
			// still colour the player green.
			if(_playerTotalScore > Single.Epsilon)
			{
				playerTotalLabel.color = (_playerTotalScore <= _opponentTotalScore && _knockout.raceResults.Count % 2 == 0 || _knockout.myTurnIsFirst && _knockout.raceResults.Count % 2 == 1) ? _winColor : _looseColor;
			}
			else
			{
				playerTotalLabel.color = Color.white;
			}
			if(_opponentTotalScore > Single.Epsilon)
			{
				opponentTotalLabel.color = (_playerTotalScore > _opponentTotalScore && _knockout.raceResults.Count % 2 == 0 || !_knockout.myTurnIsFirst && _knockout.raceResults.Count % 2 == 1) ? _winColor : _looseColor;
			}
			else
			{
				opponentTotalLabel.color = Color.white;
			}
			playerNameLabel.text = GameServer.userName;
			opponentNameLabel.text = _knockout.opponentName;
			// Avatars arrive through callbacks, so these textures may appear after Init has
			// returned.
			Vellatix.Social.SocialManager.GetAvatar(Vellatix.Social.SocialManager.instance.ids, (Texture2D avatar) => UIUtils.SetTexture(playerAvatar, avatar));
			Vellatix.Social.SocialManager.GetAvatar(_knockout.opponentIds, (Texture2D avatar) => UIUtils.SetTexture(opponentAvatar, avatar));
			Texture2D playerFlag = CountryDetection.instance.LoadFlag(CountryDetection.instance.countryCode);
			Texture2D opponentFlag = CountryDetection.instance.LoadFlag(_knockout.opponentCountry);
			if(playerFlag)
			{
				UIUtils.SetTexture(playerFlagTexture, playerFlag);
			}
			else
			{
				playerFlagTexture.gameObject.SetActive(false);
				playerFlagTexture.gameObject.SetActive(true);
			}
			if(opponentFlag)
			{
				UIUtils.SetTexture(opponentFlagTexture, opponentFlag);
				opponentFlagTexture.gameObject.SetActive(true);
			}
			else
			{
				opponentFlagTexture.gameObject.SetActive(false);
			}
			// Every waiting tweener ends hidden, which is why OnShow switches the ones it needs
			// back on only after calling Init.
			_timeWatingTweener.ForEach(timeWatingTweener => timeWatingTweener.SetActive(false));
		}

		private void UpdateTitle()
		{
			_stateLabel.color = Color.white;  
			// On the finish screen an unfinished duel only reports the round as completed; the
			// turn state appears only in the info view.
			if (_finishScreen && _knockout.state != KnockoutState.Finished)
			{
				_stateLabel.text = LanguageUtils.Localize("round_completed");
				return;
			}
			switch(_knockout.state)
			{
			case KnockoutState.MyTurn:
				_stateLabel.text = LanguageUtils.Localize("knockoutYourTurn");
				break;
			case KnockoutState.TheirsTurn:
				_stateLabel.text = LanguageUtils.Localize("knockoutTheirsTurn");
				break;
			case KnockoutState.Finished:
				// A false mine is shown as a loss. The loss path swaps the rows and notifies the
				// frame at once, while the win path leaves both to PlayWinAnimation after the
				// effects start.
				if(!_knockout.mine)
				{
					_stateLabel.text = LanguageUtils.Localize("ULose");
					_stateLabel.color = _looseColor;
					_winAnimation.Play();
					SetTotalLineActive();
					// With DontRequireReceiver, SendMessage raises no error if the current frame
					// has no M_UpdateNextButton method.
					UI.instance.currentFrame.SendMessage("M_UpdateNextButton", _knockout.mine, SendMessageOptions.DontRequireReceiver);
				}
				else
				{
					_stateLabel.text = LanguageUtils.Localize("UWin");
					_stateLabel.color = _winColor;
					_winAnimation.Play();
					StartCoroutine(PlayWinAnimation());
				}
				break;
			}
		}

		private IEnumerator PlayWinAnimation()
		{
			// A zero-second wait still suspends the coroutine until a later frame before the
			// effects start.
			yield return new WaitForSeconds(0);
			PlayEffects(true);
			SetTotalLineActive();
			UI.instance.currentFrame.SendMessage("M_UpdateNextButton", _knockout.mine, SendMessageOptions.DontRequireReceiver);
		}

		private void SetTotalLineActive()
		{
			// The third round row returns to its static label and the fourth pair switches to its
			// highlighted form.
			roundLabels[2].gameObject.SetActive(true);
			currentRoundLabels[2].gameObject.SetActive(false);
			roundLabels[3].gameObject.SetActive(false);
			currentRoundLabels[3].gameObject.SetActive(true);
		}

		/// <summary>
		/// true emits from the emitters and plays the tweeners forward. false stops and clears the
		/// particle systems, clears the emitters and rewinds the tweeners.
		/// </summary>
		private void PlayEffects(bool play)
		{
			if(play)
			{
				_winEffectsEmminters.ForEach(effect => effect.Emit());
				_winEffectsTweeners.ForEach(tweener => tweener.Play(true));
			}
			else
			{
				_winEffects.ForEach(effect => { effect.Stop(); effect.Clear(); });
				_winEffectsEmminters.ForEach(effect => effect.ClearParticles());
				_winEffectsTweeners.ForEach(tweener => tweener.ResetToBeginning());
			}
		}

		private void AnimateResult(Knockout knockout)
		{
			// The result can arrive after the screen has closed or been destroyed, when no
			// coroutine can start, so the call is dropped.
			if (!this || !gameObject || !enabled)
				return;
			StartCoroutine(C_AnimateResult(knockout));
		}

		private IEnumerator C_AnimateResult(Knockout knockout)
		{
			DisplayBestTime(knockout);
			// knockout already includes the new time. The player label is the round of the last
			// result: 4 results give floor(3/2) = 1. An even count means this time closed the
			// round, so that round's opponent label is recoloured too.
			UILabel timeLabel = playerResultsLabels[(int)Mathf.Floor((knockout.raceResults.Count - 1) / 2f)];
			UILabel opponentTimeLabel = knockout.raceResults.Count % 2 == 0 ? opponentResultsLabels[(knockout.raceResults.Count - 1) / 2] : null;
			_timeWatingTweener.ForEach(timeWatingTweener => timeWatingTweener.SetActive(false));
			// The round time counts up from zero, then the total counts up from the earlier sum;
			// each animation waits for the previous one to finish.
			yield return StartCoroutine(UIRideFinish.AnimateLabelValue(timeLabel, StringUtils.SecondsToString, 0, Ride.instance.distanceTime, 0.5f, 0.5f));
			yield return StartCoroutine(UIRideFinish.AnimateLabelValue(playerTotalLabel, StringUtils.SecondsToString, _playerTotalScore, _playerTotalScore + Ride.instance.distanceTime, 0.5f, 0.5f));
			// The last entry is the player's new time and the entry before it is the opponent's; a
			// tie goes to the player, as in Init.
			timeLabel.color = opponentTimeLabel == null || (knockout.raceResults[knockout.raceResults.Count - 1] <= knockout.raceResults[knockout.raceResults.Count - 2]) ? _winColor : _looseColor;
			if(opponentTimeLabel)
			{
				opponentTimeLabel.color = knockout.raceResults[knockout.raceResults.Count - 2] < knockout.raceResults[knockout.raceResults.Count - 1] ? _winColor : _looseColor;
			}
			// Same rule as the totals in Init, using the sum that includes the new time.
			playerTotalLabel.color = (_playerTotalScore + Ride.instance.distanceTime <= _opponentTotalScore && knockout.raceResults.Count % 2 == 0 || knockout.myTurnIsFirst && knockout.raceResults.Count % 2 == 1) ? _winColor : _looseColor;
			if(_opponentTotalScore > Single.Epsilon)
			{
				opponentTotalLabel.color = (_playerTotalScore + Ride.instance.distanceTime > _opponentTotalScore && knockout.raceResults.Count % 2 == 0 || !knockout.myTurnIsFirst && knockout.raceResults.Count % 2 == 1) ? _winColor : _looseColor;
			}
			// An unfinished duel only updates the next button with false. A finished duel replaces
			// the stored duel and the current ride, so UpdateTitle can run the win or loss
			// sequence.
			if(knockout.state != KnockoutState.Finished)
			{
				UI.instance.currentFrame.SendMessage("M_UpdateNextButton", false, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				_knockout = knockout;
				Ride.concreteRide = new KnockoutRide(knockout);
				UpdateTitle();
			}
		}

		private void DisplayBestTime(Knockout knockout)
		{
			_playerBestTimeGameObject.SetActive(true);
			// An opponent best time of zero (not above Single.Epsilon) swaps in the no-opponent
			// object. A zero player best time shows a dash instead.
			_opponentBestTimeGameObject.SetActive(knockout.opponentBestTime > Single.Epsilon);
			_opponentBestTimeNoOpponentGameObject.SetActive(knockout.opponentBestTime <= Single.Epsilon);
			_playerBestTimeLabel.text = knockout.playerBestTime > Single.Epsilon ? LanguageUtils.Localize("Contest_bestTime", StringUtils.SecondsToString(knockout.playerBestTime)) : LanguageUtils.Localize("Contest_bestTime", "      -");
			_opponentBestTimeLabel.text = LanguageUtils.Localize("Contest_bestTime", StringUtils.SecondsToString(knockout.opponentBestTime));
			_opponentBestTimeNoOpponentLabel.text = LanguageUtils.Localize("Contest_bestTime", String.Empty);
		}
	}
}
