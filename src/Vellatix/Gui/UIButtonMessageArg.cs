/*
 * On click, while enabled, sends functionName with GetArg's value to target, or to this object if
 * target is unset.
 */
using UnityEngine;

namespace Vellatix.Gui
{
	public class UIButtonMessageArg : MonoBehaviour
	{
		public GameObject target;
		public string functionName;

		void OnClick()
		{
			if (enabled)
			{
				(target ? target : gameObject).SendMessage(functionName, GetArg(), SendMessageOptions.DontRequireReceiver);
			}
		}

		protected virtual object GetArg()
		{
			return null;
		}
	}
}
