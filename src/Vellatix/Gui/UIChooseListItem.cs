/*
 * A list entry holding its owner list and an arbitrary item. A click while enabled calls the
 * virtual Select, which does nothing unless a subclass overrides it.
 */
using UnityEngine;

namespace Vellatix.Gui
{
	public class UIChooseListItem : MonoBehaviour
	{
		[HideInInspector]
		public object item;

		[HideInInspector]
		public UIChooseList chooseList;

		public void Init(UIChooseList chooseList, object item)
		{
			this.chooseList = chooseList;
			this.item = item;
		}

		public virtual void Select()
		{
		}

		void OnClick()
		{
			if (enabled)
			{
				Select();
			}
		}
	}
}
