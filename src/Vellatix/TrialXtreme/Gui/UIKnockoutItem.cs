/*
 * A row in the list of running duels. It shows the opponent's avatar, flag and name, the prize
 * fund, the duel type indicators, whose turn it is and a live countdown, and it opens the detail
 * frame when played. UpdateItem fills everything from one Knockout and must run before updatedAt
 * or bet are read; the per-second coroutine skips ticks until a duel is set.
 */
#pragma warning disable 0168 // variable declared but not used.
#pragma warning disable 0219 // variable assigned but not used.
#pragma warning disable 0414 // variable assigned but not used.
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{
	public class UIKnockoutItem : UIChooseListItem
	{
		[SerializeField]
		private UITexture _avatar;
		[SerializeField]
		private UITexture _flag;
		[SerializeField]
		private UILabel _fund;
		[SerializeField]
		private UILabel _remain;
		[SerializeField]
		private UIFrameInfo _knockoutDetails;
		[SerializeField]
		private GameObject _opponentTurn;
		[SerializeField]
		private GameObject _myTurn;
		[SerializeField]
		private GameObject _friendIndicator;
		[SerializeField]
		private GameObject _revengeIndicator;
		[SerializeField]
		private UILabel _opponentName;
		private Knockout _knockout;
		private bool _canClick = true;

		public float updatedAt { get { return _knockout.updatedAt; } }
		public float bet { get { return _knockout.bet; } }

		private void OnEnable()
		{
			// Unity stops this loop on disable, and each enable starts a fresh one.
			StartCoroutine(updateSeconds());
		}
		
		public void UpdateItem(Knockout knockout)
		{
			// Both turn indicators are cleared first, so a reused row shows only the current
			// state. A finished duel leaves both off and logs an error.
			_opponentTurn.SetActive(false);
			_myTurn.SetActive(false);
			_knockout = knockout;
			_friendIndicator.SetActive(knockout.knockoutType == KnockoutType.Friend);
			_revengeIndicator.SetActive(knockout.knockoutType == KnockoutType.Revenge);
			Vellatix.Social.SocialManager.GetAvatar(knockout.opponentIds, (Texture2D texture) => UIUtils.SetTexture(_avatar, texture));
			_fund.text = StringUtils.FormatPrice(_knockout.actualFund);
			_opponentName.text = _knockout.opponentName;
			switch(_knockout.state)
			{
			case KnockoutState.MyTurn:
				_myTurn.SetActive(true);
				break;
			case KnockoutState.TheirsTurn:
				_opponentTurn.SetActive(true);
				break;
			case KnockoutState.Finished:
				Debug.LogError("Should be no finished knockouts in current knockouts list...");
				break;
			}
			// The countdown is filled at once instead of waiting for the next coroutine tick.
			setTimeRemain();
			Texture2D flag = CountryDetection.instance.LoadFlag(_knockout.opponentCountry);
			if(flag)
			{
				UIUtils.SetTexture(_flag, flag); 
				_flag.gameObject.SetActive(true);
			}
			else
			{
				// Hidden when there is no flag.
				_flag.gameObject.SetActive(false);
			}
		}

		private IEnumerator updateSeconds()
		{
			while(true)
			{
				if(_knockout != null)
				{
					setTimeRemain();
				}
				yield return new WaitForSeconds(1);
			}
		}

		private void setTimeRemain()
		{
			if(_knockout.remainTime > 0)
			{
				_remain.text = StringUtils.MillisecondsToCountdown(_knockout.remainTime);
				_canClick = true;
			}
			else
			{
				_remain.text = LanguageUtils.Localize("closed");
				// A duel that has run out is unclickable until the row shows a duel with time left.
				_canClick = false;
			}
		}

		protected void PlayKnockout()
		{
			if (!_canClick)
			{
				return;
			}
			// The detail frame is shown with this row's duel as its argument.
			_knockoutDetails.Show(_knockout);
		}
	}
}
