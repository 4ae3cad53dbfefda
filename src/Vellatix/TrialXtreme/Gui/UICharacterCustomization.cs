/*
 * Runs the rider customization screen around the character descriptor read from Config when the
 * screen shows. Picking a category lists that rider's parts in it. Picking a part stores it in the
 * descriptor and fits it on the MotoCustomizer preview. League buttons filter the parts by league
 * instead. Apply prices the unbought active parts, checks the player can pay, buys them and saves
 * the customization, and hiding the screen resets the preview rider.
 */
using UnityEngine;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{
	public class UICharacterCustomization : MonoBehaviour
	{
		[SerializeField]
		private UIList _riders;

		[SerializeField]
		private UIList _categories;

		[SerializeField]
		private UIList _parts;

		private CharacterInfo.Descriptor _descriptor;

		void OnShow()
		{
			_descriptor = Config.currentCharacterDescriptor;
			_riders.UpdateList(Assets.GetItems<CharacterInfo>());
			_riders.selectedItem = _descriptor.info;
			_categories.UpdateList(Assets.GetItems<CharacterShopCategory>());
		}

		void OnHide()
		{
			MotoCustomizer.instance.ResetRider();
		}

		void SelectedItemChanged(UIList list)
		{
			var item = list.selectedItem;
			if (list == _categories && item != null)
			{
				_parts.UpdateList(Assets.GetItems<CharacterPartInfo>().Where(part => part.character == _descriptor.info && part.cat == item));
			}
			else if (item is CharacterPartInfo)
			{
				_descriptor.SetActivePart((CharacterPartInfo)item);
				MotoCustomizer.instance.CharacterSkin.SetPart((CharacterPartInfo)item);
			}
			else if (item is MotoPartInfo)
			{
				MotoCustomizer.instance.AddPart((MotoPartInfo)item);
			}
		}

		void SelectLeagueFilter(UILeagueFilterButton button)
		{
			GetComponentsInChildren<UILeagueFilterButton>().ForEach(filter => filter.Select(filter == button));
			// If IndexOf gives -1 for a league not in the list, Max raises it to 0, so such parts
			// appear under button 0.
			_parts.UpdateList(Assets.GetItems<CharacterPartInfo>().Where(part => part.character == _descriptor.info && Mathf.Max(0, Assets.GetSingleton<Leagues>().all.IndexOf(part.league)) == button.index));
		}

		void G_Apply()
		{
			var parts = _descriptor.activeParts.Where(part => !part.isBought).ToArray();
			int coins = 0, fame = 0;
			parts.ForEach(part =>
			{
				coins += part.priceCoins;
				fame += part.priceFame;
			});
			UIHelper.instance.CheckMoney(coins, fame, () => UI.instance.ExecuteInFade(() =>
			{
				var response = new ServerResponse { done = false };
				GameServer.AssetsBuy(parts, bought =>
				{
					// A failed buy only ends the wait; the screen goes back once the save returns.
					if (!bought)
					{
						response.done = true;
						return;
					}
					GameServer.UpdateCustomization(_descriptor.info, _descriptor, done =>
					{
						response.done = true;
						GetComponent<UIFrame>().Back();
					});
				});
				return response;
			}));
		}
	}
}
