/*
 * Lists the parts of the MotoCustomizer's current bike, cheapest in coins first, and choosing one
 * adds it to the customizer. Apply checks coins and fame for the customizer's parts, buys its
 * unbought assets, saves its descriptor and goes back. Hiding the screen resets the customizer.
 */
using UnityEngine;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{
	public class UIMotoUpgradeSelect : MonoBehaviour
	{
		[SerializeField]
		private UIList _parts;

		void OnShowArgs(object arg)
		{
			OnShow();
		}

		void OnShow()
		{
			_parts.UpdateList(MotoCustomizer.instance.moto.parts.SortToList(p => p.priceCoins));
		}

		void OnHide()
		{
			MotoCustomizer.instance.Reset();
		}

		void SelectedItemChanged(UIList list)
		{
			SelectMotoPart((MotoPartInfo)list.selectedItem);
		}

		public void SelectMotoPart(MotoPartInfo part)
		{
			MotoCustomizer.instance.AddPart(part);
		}

		void G_Apply()
		{
			var custom = MotoCustomizer.instance;
			UIHelper.instance.CheckMoney(custom.partsPrice, custom.partsPriceFame, () => UI.instance.ExecuteInFade(() =>
			{
				var response = new ServerResponse { done = false };
				GameServer.AssetsBuy(custom.unboughtAssets, bought =>
				{
					if (!bought)
					{
						// A failed buy ends the wait but keeps the screen open.
						response.done = true;
						return;
					}
					GameServer.UpdateCustomization(custom.descriptor.info, custom.descriptor, done =>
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
