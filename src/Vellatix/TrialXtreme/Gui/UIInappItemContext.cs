/*
 * Fills one purchase row in a list from the bound item: a built or given description, the
 * formatted price, the first contained item's icon, and whether _so shows.
 */
using UnityEngine;

using Vellatix;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{
	public class UIInappItemContext : UIListItem
	{
		[SerializeField]
		UILabel _text = null;

		[SerializeField]
		UILabel _price = null;

		[SerializeField]
		UITexture _icon = null;

		[SerializeField]
		GameObject _so = null;


		void UpdateItem()
		{
			InappItem inapp = (InappItem) item;
			if (inapp.description.IsNullOrEmpty())
			{
				string txt = "Buy "+ string.Join(", ", inapp.items.Select(i => i.GetString("title")).ToArray());
				// A coin count of 1 or less adds no line; 2500 coins appends "+2,500 coins".
				if (inapp.coins > 1)
				{
					txt += StringUtils.Fmt("\n +{0:#,##0} coins", inapp.coins);
				}
				_text.text = txt;
			}
			else
			{
				_text.text = inapp.description;
			}

			// Formats up to two decimals with grouping, so 1234.5 shows as "1,234.5".
			_price.text = inapp.price.ToString("#,##0.##");
			_icon.material = _icon.material.Clone();
			_icon.material.mainTexture = inapp.items[0].GetIcon();
			_so.SetActive(Assets.GetItem<InappItem>(inapp.name) == null);
		}
	}
}
