/*
 * Shows one package tile in the packages list: title, icon, unit progress, lock state, a live
 * special offer, and a background tinted by cup thresholds. Selecting the tile hands the package
 * to the owning UIPackages. While an offer is shown, a coroutine counts its seconds down locally
 * and rebuilds the tile when the count reaches zero.
 */
using System;
using UnityEngine;
using Vellatix.Gui;
using Object = System.Object;

namespace Vellatix.TrialXtreme.Gui
{
	public class UIPackageInfo : UIChooseListItem
	{
		[SerializeField]
		private UITexture _icon;

		[SerializeField]
		private UILabel _title,_progress;

		[SerializeField]
		private GameObject _specialOffers,_locker;

		[SerializeField]
		private UISprite _background;

		[SerializeField]
		private Color _defaultColor,_bronzeColor,_silverColor,_goldColor;

		[SerializeField]
		private Animation _isFirstIndication;

		private UIPackages packUi;

		private Package pack;
		private bool _isFirst;
		private float _secondsRemain;

		public void UpdateItem(UIPackages packUi)
		{
			this.packUi = packUi;
			pack = (Package)this.item;
			_title.text = pack.GetString("title");
			_icon.mainTexture = AssetUtils.GetIcon(pack);
			int units, total;
			pack.GetProgress(out total, out units);
			_progress.text = StringUtils.Fmt("{0}/{1}", units, total);
			SpecialOffer specialOffer = Shop.GetSpecialOffer(pack);
			// Stops an earlier offer countdown before a new one may start, since UpdateItem also
			// runs again at the end of that countdown.
			base.StopAllCoroutines();
			if (specialOffer != null && specialOffer.isLive && !pack.isUnlocked && !pack.isBought)
			{
				_specialOffers.SetActive(true);
				_secondsRemain = specialOffer.secondsRemain;
				StartCoroutine(UpdateSeconds());
			}
			else
			{
				_specialOffers.SetActive(false);
			}
			if (!pack.isUnlocked)
			{
				_locker.SetActive(true);
			}
			else
			{
				_locker.SetActive(false);
			}

			CupPackageInfo cup = CupPackageInfo.GetCup(pack);
			if (!cup)
			{
				_background.color = _defaultColor;
			}
			else
			{
				// conditions holds the bronze, silver and gold thresholds at indexes 0 to 2. With
				// thresholds 5, 10 and 15 and 12 cups, the tile is silver.
				_background.color = pack.levelCups >= cup.conditions[2] ? _goldColor : pack.levelCups >= cup.conditions[1] ? _silverColor : pack.levelCups >= cup.conditions[0] ? _bronzeColor : _defaultColor;
			}
		}

		public override void Select()
		{
			packUi.SelectPackage(pack);
		}

        public void Pulse(bool needPulse)
        {
            // false stops the indication animation; true leaves it as it is.
            if(!needPulse) _isFirstIndication.Stop();
        }

	    private System.Collections.IEnumerator UpdateSeconds()
		{
			var update = true;
			yield return new WaitForSeconds(1);
			while (update)
			{
				// Counts down by one each second from the offer's remaining seconds. The first
				// wait comes before the first decrement.
				_secondsRemain--;
				if (_secondsRemain <= 0)
				{
					update = false;
				}
				else
				{
					yield return new WaitForSeconds(1);
				}
			}
			UpdateItem(packUi);
			yield break;
		}
	}
}
