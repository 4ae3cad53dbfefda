/*
 * A tab that swaps two objects, one shown when active and one when not; a click sends TabClicked
 * with this tab up the hierarchy.
 */
using UnityEngine;

namespace Vellatix.Gui
{
	public class UITab : MonoBehaviour
	{
		public string arg;

		[SerializeField]
		private GameObject _active;

		[SerializeField]
		private GameObject _inactive;

		public bool tabActive
		{
			get { return _active.activeSelf; }
			set
			{
				_active.SetActive(value);
				_inactive.SetActive(!value);
			}
		}

		void OnClick()
		{
			SendMessageUpwards("TabClicked", this, SendMessageOptions.DontRequireReceiver);
		}
	}
}
