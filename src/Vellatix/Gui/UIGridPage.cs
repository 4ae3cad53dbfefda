/*
 * Fades a page's dot according to how far the page sits from the panel's clip centre.
 */
using UnityEngine;

namespace Vellatix.Gui
{
	public class UIGridPage : UIChooseListItem
	{
		private UIPageDot pageDot;
		private Transform _transform;
		private UIPanel panel;
		private float pageLength;

		public void UpdateItem(UIPageDot pageDot, float pageLength)
		{
			this.pageDot = pageDot;
			this.pageLength = pageLength;
			_transform = transform;
			panel = chooseList.GetComponent<UIPanel>();
		}

		protected void Update ()
		{
			Vector2 v = (Vector2)_transform.localPosition - (Vector2)panel.finalClipRegion;
			// Alpha drops linearly to zero one pageLength away, so half a page gives 0.5;
			// UpdateItem must run before this.
			pageDot.SetTransparency(Mathf.Clamp01(1 - v.magnitude/pageLength));
		}
	}
}
