/*
 * Drives the leaderboard screen for the selected level. It loads top or nearby scores into a list
 * and keeps the selected score. It also decides whether a leaderboard ride can start now or must
 * wait out a cooldown, which a subscription skips. Each load runs inside a fade that holds until
 * the server callback marks the shared ServerResponse done. A coroutine refreshes the countdown
 * label every 0.1 s and calls UpdateButtons again when the countdown ends. Play charges ridePrice
 * through a money check, and a play without a subscription stamps the time the next cooldown
 * counts from.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Vellatix.Gui;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
	public class UILevelScores : MonoBehaviour
	{
		[SerializeField]
		private UIList _uiList;

		[SerializeField]
		private UITab _topTab,
		_nearTab;

		[SerializeField]
		private UIFrameInfo _buySubscriptionFrame;

		[SerializeField]
		private UILabel _price;

		[SerializeField]
		private Animation _priceAnimation;

		[SerializeField]
		private GameObject _playNow, _nextAttempt;

		[SerializeField]
		private UILabel _nextAttemptLabel;

		private Score _selectedScore;

		/// <summary>
		/// Milliseconds left of a 1.08e7 ms (3 hour) cooldown since the last competitive play. The
		/// value goes negative once the cooldown has passed: 4 hours later it is -3.6e6.
		/// </summary>
		private float timeToNextAttempt
		{
			get
			{
				return 1.08e+07f - Convert.ToSingle((DateTime.Now - Config.lastCompetitiveStorylinePlayed).TotalMilliseconds);
			}
		}

		private void OnShow()
		{
			// The near tab stays hidden until a loaded list contains the player's own profile.
			this._nearTab.gameObject.SetActive(false);
			this.UpdateButtons();
			this.TabClicked(this._topTab);
		}

		private void TabClicked(UITab sender)
		{
			this._topTab.tabActive = (this._topTab == sender);
			this._nearTab.tabActive = (this._nearTab == sender);
			this.LoadScores(sender);
		}

		private void LoadScores(UITab sender)
		{
			UI.instance.ExecuteInFade(delegate
			{
				ServerResponse requestResult = new ServerResponse
				{
					done = false
				};
				GameServer.GetLevelTopScores(Ride.selectedLevel.name,sender.arg, delegate(IEnumerable<Score> scores)
				{
					if (!this)
					{
						return;
					}
					this._uiList.UpdateList(scores);
					if (scores != null && scores.Count<Score>() > 0)
					{
						// The first score is selected so Play has a target. An empty or null list
						// leaves the selection unchanged.
						this._uiList.selectedItem = scores.First<Score>();
					}
					this.UpdateButtons();
					this._uiList.GetParentComponent<UIScrollView>().Drag();
					// Only a non-null list is scanned for the player's own profile, so done is
					// always set below.
					if (scores != null)
						scores.ForEach(delegate(Score score)
						{
							if (score.profileId == GameServer.profileId)
							{
								this._nearTab.gameObject.SetActive(true);
							}
						});
					requestResult.done = true;
				});
				return requestResult;
			});
		}

		private void UpdateButtons()
		{
			UIFrame frame = base.GetComponent<UIFrame>();
			frame.title = Ride.selectedPackage.GetString("title");
			this._price.text = StringUtils.FormatPrice(this.ridePrice);
			this._playNow.SetActive(Subscription.isActive || this.timeToNextAttempt <= 0f);
			this._nextAttempt.SetActive(!this._playNow.activeSelf);
			// Stops a running countdown before deciding again, so only one UpdateCounter runs at a
			// time. A new one starts only while cooldown remains.
			base.StopAllCoroutines();
			if (this.timeToNextAttempt > 0f)
			{
				base.StartCoroutine(this.UpdateCounter());
			}
		}

		private IEnumerator UpdateCounter()
		{
			while (this.timeToNextAttempt > 0f)
			{
				this._nextAttemptLabel.text = StringUtils.MillisecondsToLeaderboardCountdown(this.timeToNextAttempt);
				yield return new WaitForSeconds(0.1f);
			}
			this.UpdateButtons();
			yield break;
		}
		
		public void WatchRide(Score score)
		{
			UI.instance.ExecuteInFade(() =>
			{
				ServerResponse response = new ServerResponse {done = false};
				// response.done is set either when the fetched score is shown or when the ad
				// fails, so the fade is released in both cases.
				VideoAdsController.ShowWatchLeaderboardRideVideo(
					() => GameServer.GetScore2(score.id,
						(score2) =>
						{
							if (this == null) return;
							UIHelper.instance.ViewStorylineShadow(score2);
							response.done = true;
						}), () =>
						{
							response.done = true;
							UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("adsFailed"), null);
						});
				return response;
			});
		}

		private void SelectedItemChanged()
		{
			_selectedScore = this._uiList.selectedItem as Score;
		}

		private void G_Play()
		{
			if (!Subscription.isActive && this.timeToNextAttempt > 0)
			{
				// During cooldown without a subscription offer available, pressing Play does
				// nothing.
				if (!Subscription.isAvailable) return;
				UI.instance.AskUnifiedQuestion(string.Format("Enter trial club or wait {0}", StringUtils.MillisecondsToLeaderboardCountdown(this.timeToNextAttempt)), (bool buy) =>
				{
					if (buy) this.G_Buy();
				}, false, "enter", LanguageUtils.Localize("cancel"));
			}
			else UIHelper.instance.CheckMoney(Mathf.RoundToInt(this.ridePrice), Play); 
		}

		private void Play()
		{
			Analytics.AnalyticsHelper.instance.CurrencyFlowSink(Mathf.RoundToInt(this.ridePrice), "Race", "LevelMaster");
			if (this._selectedScore != null)
			{
				UIHelper.instance.PlayLeaderboard(Ride.selectedLevel.name, this._selectedScore.playerId, null);
			}
			else UIHelper.instance.PlayLeaderboard(Ride.selectedLevel.name, null, null);
			// Only a play without a subscription, made after the cooldown, restarts the cooldown.
			// A subscribed player never starts one.
			if (!Subscription.isActive && this.timeToNextAttempt <= 0f)
				Config.lastCompetitiveStorylinePlayed = System.DateTime.Now;
		}

		private float ridePrice
		{
			// Uses lbRidePrice from global settings, else 5000, and halves it under an active
			// subscription: 5000 becomes 2500.
			get { return (Config.globalSettings.ContainsKey("lbRidePrice")? Config.globalSettings["lbRidePrice"]: 5000f) * (Subscription.isActive? 0.5f: 1f); }
		} 

		private void G_Buy()
		{
			_buySubscriptionFrame.Show(null);
		}
	}
}
