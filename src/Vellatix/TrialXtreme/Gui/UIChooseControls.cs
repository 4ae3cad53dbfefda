/*
 * Keeps the accelerometer and buttons toggles opposite each other while writing the choice to
 * Config.useAccelerometer, and writes the shadows toggle to Config.enableShadows. On next, it
 * reports to analytics whether the control choice changed, then calls the action passed in through
 * OnShowArgs.
 */
using System;
using UnityEngine;
using Vellatix.TrialXtreme.Analytics;

namespace Vellatix.TrialXtreme.Gui
{
	public class UIChooseControls : MonoBehaviour
	{
		[SerializeField]
		private UIToggle _accel;
		[SerializeField]
		private UIToggle _buttons;
        [SerializeField]
        private UIToggle _shadows;
		
		private bool _defaultButtons;
		private Action _onNext;
		
		void Awake()
		{
			Initialize();
		}
		
		private void OnShowArgs(object arg)
		{
			// Any argument that is not an Action leaves no next callback.
			_onNext = arg as Action;
		}
		
		private void Initialize()
		{
			_accel.value = Config.useAccelerometer;
			_buttons.value = !Config.useAccelerometer;
			// The starting buttons state is kept so G_Next can tell whether the user changed it.
			_defaultButtons = _buttons.isChecked;
		}
		
		public void G_AccelChange()
		{
			var isChecked = _accel.isChecked;
			Debug.Log("Accel: " + isChecked);
			Config.useAccelerometer = isChecked;
			_buttons.isChecked = !isChecked;
		}
		
		public void G_ButtonsChange()
		{
			var isChecked = _buttons.isChecked;
			Debug.Log("Buttons: " + isChecked);
			Config.useAccelerometer = !isChecked;
			_accel.isChecked = !isChecked;
		}

        public void G_ShadowsChange()
        {
            bool isChecked = _shadows.isChecked;
            Debug.Log("Shadows: " + isChecked);
            Config.enableShadows = isChecked;
        }
		
		void G_Next()
		{
			// Passes true when the buttons toggle differs from its state at Awake.
			AnalyticsDataStorage.instance.ChangedTutorialSettings(!(_defaultButtons == _buttons.isChecked));
			
			if (_onNext != null)
			{
				_onNext();
			}
		}
	}
}
