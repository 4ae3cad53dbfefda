using UnityEngine;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{
	public class UIMotoUpgradeSelect : MonoBehaviour
	{
		[SerializeField]
		private UIPagedGrid _partsGrid;

		[SerializeField]
		private UIMotoPartIcon _partViewSource;

		void OnShowArgs(object arg)
		{
			OnShow();
		}

		void OnShow()
		{
			foreach (var view in _partsGrid.GetComponentsInChildren<UIMotoPartIcon>())
			{
				DestroyImmediate(view.gameObject);
			}
			var chooseList = _partsGrid.GetComponent<UIChooseList>();
			int i = 0;
			foreach (var part in MotoCustomizer.instance.moto.parts.SortToList(p => p.priceCoins))
			{
				var view = _partViewSource.Clone(_partsGrid.transform);
				view.transform.localScale = Vector3.one;
				view.name = string.Format("Part{0:000}", i++);
				view.Init(chooseList, part);
				view.UpdateItem();
			}
			_partsGrid.Reposition();
			chooseList.Init(_partsGrid.arrangement, _partsGrid.pageRealWidth, _partsGrid.pageRealHeight);
		}

		void OnHide()
		{
			MotoCustomizer.instance.Reset();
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
