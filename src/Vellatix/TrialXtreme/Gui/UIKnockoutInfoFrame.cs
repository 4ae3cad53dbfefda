/*
 * Shows one duel's details before play (bet, countdown and the play button that applies) and
 * starts the ride. OnShowArgs clears Ride.concreteRide and stores the duel as
 * Ride.selectedKnockout, so UIKnockoutInfo.OnShow, while no ride is set, takes its info-view path.
 * Init chooses between the plain and pay-and-play buttons from the pending state and CheckBike.
 * For a pending revenge duel where the player moves second, Init also prompts at once to accept or
 * decline. A one-second coroutine refreshes the countdown and, once time runs out or the duel
 * finishes, makes PlayKnockout refuse with the expired message.
 */
#pragma warning disable 0168 // variable declared but not used.
#pragma warning disable 0219 // variable assigned but not used.
#pragma warning disable 0414 // variable assigned but not used.
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Vellatix.Gui;
using Vellatix.TrialXtreme.Analytics;

namespace Vellatix.TrialXtreme.Gui
{
	public class UIKnockoutInfoFrame : MonoBehaviour
	{
		[SerializeField]
		private Vellatix.Gui.UIFrameInfo _knockouts;
		[SerializeField]
		private UIButton _playButton;
		[SerializeField]
		private UIButton _payAndPlayButton;
		[SerializeField]
		private Animation _payAndPlayPiceAnimation;
		[SerializeField]
		private UILabel _bet;
		[SerializeField]
		private Animation _wrongBikeAnimation;
		[SerializeField]
		private Vellatix.Gui.UIFrameInfo _motoChangeFrame;
		[SerializeField]
		private List<BetInfo> _freezeMotoBets;
		[SerializeField]
		private UILabel _timeLeftLabel;
		[SerializeField]
		private Asset _contextRevengeDialog;

		private Knockout _knockout;
		/// <summary>
		/// Cleared by SetTimeRemain once the duel has closed, and reset to true by each Init.
		/// </summary>
		private bool _canClick = true;

		private void OnShowArgs(System.Object knockoutObject)
		{
            Ride.concreteRide = null;
			_knockout = Ride.selectedKnockout = knockoutObject as Knockout;
			Init();
		}

		private void OnShow()
		{
            // Opening without arguments reuses the last selected duel.
            OnShowArgs(Ride.selectedKnockout);
		}

		private void OnEnable()
		{
			// Unity stops this loop when the object is disabled, and OnEnable starts it again.
			StartCoroutine(UpdateSeconds());
		}

		private void Init()
		{
			// The prompt appears only after CheckMoney calls back for the bet. Accepting goes
			// through G_Play; declining tells the server, records analytics and leaves the screen.
			if(_knockout.CheckPendingKnockout() && _knockout.knockoutType==KnockoutType.Revenge && !_knockout.myTurnIsFirst)
			{
				UIHelper.instance.CheckMoney(_knockout.bet, () =>
				                             {
					UI.instance.ShowCustomNotification((bool yes)=>
					                                   {
						if (yes)
						{
							G_Play();
						}
						else
						{
							GameServer.DeclineRevenge(_knockout.knockoutId, (bool done)=>
							                          {
								AnalyticsHelper.instance.FireRevengeDuelRejected();
								UI.instance.Back();
							});
						}
					}, _contextRevengeDialog, false, _knockout);
				});
			}
			_bet.text = StringUtils.FormatPrice(_knockout.bet);

			// On the player's turn exactly one play button shows. Pay-and-play shows when the duel
			// is pending and the bike fits. The plain button shows otherwise, including a pending
			// duel on the wrong bike, where G_Play then shows the bike message.
			_playButton.gameObject.SetActive(_knockout.state == KnockoutState.MyTurn && (!_knockout.CheckPendingKnockout() || !CheckBike()));
			_payAndPlayButton.gameObject.SetActive(_knockout.state == KnockoutState.MyTurn &&(_knockout.CheckPendingKnockout() && CheckBike()));
			ShowLabelAnimation(_payAndPlayPiceAnimation, _knockout.state == KnockoutState.MyTurn && _knockout.CheckPendingKnockout() );
			ShowLabelAnimation(_wrongBikeAnimation, !CheckBike());
			// Init allows clicks again, but the SetTimeRemain call right after it clears that if
			// the duel has already closed.
			_canClick = true;
			SetTimeRemain();
		}
		private bool CheckBike()
		{
			MotoInfo playerMoto = Assets.GetItem<MotoInfo>(_knockout.playerMoto);
            // A revenge duel needs the bike recorded for the player, or any bike when none is
            // recorded. Other duels ask the bet tier whether it allows the current bike.
            return _knockout.knockoutType==KnockoutType.Revenge ? playerMoto == null || playerMoto == Config.moto: knockoutBet.availableForBike;
		}

		private BetInfo knockoutBet
		{
			get
			{
				// The bet tier is matched by comparing values within float.Epsilon.
				return ClrUnityUtils.FirstOrDefault<BetInfo>(Assets.GetItems<BetInfo>(), bet => Mathf.Abs(bet.value - _knockout.bet) < float.Epsilon);
			}
		}

		private void G_Play()
		{
			if(_knockout.state == KnockoutState.MyTurn)
			{
				if(CheckBike())
				{
					// Pending duels charge the bet, so play starts only after CheckMoney calls
					// back. A revenge where the player moves second is also logged as spent
					// currency.
					if (_knockout.CheckPendingKnockout())
					{
						UIHelper.instance.CheckMoney(_knockout.bet, ()=>
						{
							AnalyticsHelper.instance.CheckDuelsCount();
							if (_knockout.knockoutType==KnockoutType.Revenge && !_knockout.myTurnIsFirst)
							{
								AnalyticsHelper.instance.CurrencyFlowSink(_knockout.bet, "RevengeDuel", "Bet " + _knockout.bet);
								AnalyticsHelper.instance.FireRevengeDuelStarted();
							}
							PlayKnockout();
						});
					}
					else
					{
						PlayKnockout();
					}
				}
				else
				{
					// For a revenge duel the message lists only the recorded bike; other duels
					// pass the bet tier instead.
					if(_knockout.knockoutType == KnockoutType.Revenge)
					{
						MotoInfo revengeMoto = Assets.GetItem<MotoInfo>(_knockout.playerMoto);
						UIKnockoutsCreator.ShowWrongBikeMessage(_motoChangeFrame, new List<MotoInfo>{revengeMoto});
					}
					else
					{
						UIKnockoutsCreator.ShowWrongBikeMessage(_motoChangeFrame, knockoutBet);
					}
				}
			}
			else
			{
				Debug.LogError("Pressed play in non-players turn");
			}
		}

		private void ShowLabelAnimation(Animation labelAnimation, bool needShow)
		{
			if (needShow)
			{
				labelAnimation.gameObject.SetActive(true);
				labelAnimation.Play("TurnClockwise");
			}
			else
			{
				labelAnimation.gameObject.SetActive(false);
			}
		}

		private void PlayKnockout()
		{
			// A duel closed by its timer or its state shows the expired message instead of
			// starting.
			if (!_canClick)
			{
				UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("knockoutExpiredMessage"), null);
				return;
			}
			// When UIHelper calls back, the _knockouts frame is shown unless this component was
			// destroyed in the meantime.
			UIHelper.instance.PlayKnockout(null, _knockout, ()=> { if (!this) return; _knockouts.Show(null); });
		}

		private void G_Practice()
		{
			UIHelper.instance.PracticeKnockout(_knockout.level);
		}

		private IEnumerator UpdateSeconds()
		{
			while(true)
			{
				if(_knockout != null)
				{
					SetTimeRemain();
				}
				yield return new WaitForSeconds(1);
			}
		}

		private void SetTimeRemain()
		{
			// remainTime is counted in milliseconds. A finished duel reads closed even with time
			// left.
			if(_knockout.remainTime > 0 && _knockout.state != KnockoutState.Finished)
			{
				_timeLeftLabel.text = StringUtils.MillisecondsToCountdown(_knockout.remainTime);
			}
			else
			{
				_timeLeftLabel.text = LanguageUtils.Localize("closed");
				_canClick = false;
			}
		}
	}
}
