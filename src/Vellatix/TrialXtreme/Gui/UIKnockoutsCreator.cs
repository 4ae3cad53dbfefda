/*
 * Runs the screen where the player picks a bet to start a knockout. Showing rebuilds one bet view
 * per BetInfo, cheapest first, and lays them out. A LeaderboardItem passed on show becomes the
 * static opponent, which stays until a knockout is created. SelectBet checks bike, cooldown and
 * money, then asks the server to create the knockout and plays it.
 */
using System.Collections.Generic;
using UnityEngine;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{
	public class UIKnockoutsCreator : MonoBehaviour
	{
		public static LeaderboardItem opponent;

		[SerializeField]
		private UIPagedGrid _betsGrid;

		[SerializeField]
		private UIBet _betViewSource;

		/// <summary>
		/// A ServerResponse argument is marked done at once, before the views are rebuilt.
		/// </summary>
		void OnShowArgs(object arg)
		{
			if (arg is LeaderboardItem)
			{
				opponent = (LeaderboardItem)arg;
			}
			var response = arg as ServerResponse;
			if (response != null)
			{
				response.done = true;
			}
			OnShow();
		}

		void OnShow()
		{
			foreach (var view in _betsGrid.GetComponentsInChildren<UIBet>())
			{
				// DestroyImmediate, unlike Destroy, removes the old views now, so Reposition
				// doesn't lay them out with the new ones.
				DestroyImmediate(view.gameObject);
			}
			var chooseList = _betsGrid.GetComponent<UIChooseList>();
			int i = 0;
			foreach (var bet in Assets.GetItems<BetInfo>().SortToList(b => b.value))
			{
				var view = _betViewSource.Clone(_betsGrid.transform);
				view.transform.localScale = Vector3.one;
				// Zero-padded names such as Bet000 and Bet001 keep name order equal to value
				// order.
				view.name = string.Format("Bet{0:000}", i++);
				view.Init(chooseList, bet);
				view.UpdateItem(bet.canPlay);
			}
			_betsGrid.Reposition();
			chooseList.Init(_betsGrid.arrangement, _betsGrid.pageRealWidth, _betsGrid.pageRealHeight);
		}

		public void SelectBet(BetInfo bet)
		{
			BroadcastMessage("PlayDeselect", bet, SendMessageOptions.DontRequireReceiver);
			BroadcastMessage("PlaySelect", bet, SendMessageOptions.DontRequireReceiver);
			if (!bet.availableForBike)
			{
				ShowWrongBikeMessage(UIHelper.instance.bikeChange, bet);
				return;
			}
			// A bet on cooldown is ignored with no message.
			if (bet.onCooldown)
			{
				return;
			}
			UIHelper.instance.CheckMoney(bet.value, () => UI.instance.ExecuteInFade(() =>
			{
				var response = new ServerResponse { done = false };
				// With an opponent, its profile id and a true flag go to the server; without one,
				// null and false go.
				GameServer.CreateKnockout(bet.value, opponent != null ? opponent.profileId : null, opponent != null, false, null, knockout =>
				{
					if (knockout == null)
					{
						response.done = true;
						UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("knockoutRefusedMessage"), null);
						return;
					}
					opponent = null;
					bet.RegisterCreation();
					UIHelper.instance.PlayKnockout(response, knockout, () => { });
				});
				return response;
			}));
		}

		public static void ShowWrongBikeMessage(UIFrameInfo motoChange, List<MotoInfo> bikes)
		{
			var titles = bikes.ConvertAll(bike => bike.GetString("title"));
			UI.instance.AskUnifiedQuestion(LanguageUtils.Localize("Knockouts_wrongBikeMessage", string.Join(", ", titles)), yes =>
			{
				if (yes)
				{
					motoChange.Show();
				}
			});
		}

		public static void ShowWrongBikeMessage(UIFrameInfo motoChange, BetInfo bet)
		{
			ShowWrongBikeMessage(motoChange, Assets.GetItems<MotoInfo>().Where(bike => bike.bets.Contains(bet)).ToList());
		}
	}
}
