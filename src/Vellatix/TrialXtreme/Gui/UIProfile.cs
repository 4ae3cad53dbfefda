/*
 * Options appear only on the first show after showOptions is set; showing clears it.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
	public class UIProfile : MonoBehaviour
	{
		public static bool showOptions;

		[SerializeField]
		private GameObject _options;

		void OnShow()
		{
			_options.SetActive(showOptions);
			showOptions = false;
		}
	}
}
