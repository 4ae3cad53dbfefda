/*
 * Copies the accelerometer, music, effects and shadow settings from Config, Music and Sfx into
 * five toggles each time the object is enabled. Each change handler writes one toggle's state back
 * to its setting. The accelerometer and buttons toggles both show the single
 * Config.useAccelerometer flag, so each of their handlers sets the other toggle to the opposite
 * value.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIOptions : MonoBehaviour
    {
        [SerializeField]
        UIToggle _accel;
        [SerializeField]
        UIToggle _buttons;
        [SerializeField]
        UIToggle _music;
        [SerializeField]
        UIToggle _effects;
        [SerializeField]
        UIToggle _shadows;


        [SerializeField]
        UIGrid _buttonsGrid;


        void OnEnable()
        {
            Initialize();

            Rewind();
        }


		void Start()
		{
			// OnEnable runs before Start, so the toggles already hold their values when the grid
			// is laid out on the first enable.
			_buttonsGrid.Reposition();
		}
		

        private void Initialize()
        {
            _accel.value = Config.useAccelerometer;
            // Buttons shows the inverse of the accelerometer flag, so exactly one of the two
            // toggles is checked after initialization.
            _buttons.value = !Config.useAccelerometer;
            _music.value = Music.Enabled;
            _effects.value = Sfx.Enabled;
            _shadows.value = Config.enableShadows;
        }

        private void Rewind()
        {
        }

        public void AccelChange()
        {
            bool isChecked = _accel.isChecked;

            Debug.Log("Accel: " + isChecked);

            Config.useAccelerometer = isChecked;

            // Keeps the pair opposite. For example, checking accel sets useAccelerometer to true
            // and unchecks buttons.
            _buttons.isChecked = !isChecked;
        }
        public void ButtonsChange()
        {
            bool isChecked = _buttons.isChecked;

            Debug.Log("Buttons: " + isChecked);

            // Checking buttons turns the accelerometer off, the mirror image of AccelChange.
            Config.useAccelerometer = !isChecked;
            _accel.isChecked = !isChecked;
        }

		public void EffectsChange()
		{
			bool isChecked = _effects.isChecked;

			Debug.Log("Effects: " + isChecked);

			Sfx.Enabled = isChecked;
		}
		public void MusicChange()
		{
			bool isChecked = _music.isChecked;

			Debug.Log("Music: " + isChecked);

			Music.Enabled = isChecked;
		}
		public void ShadowsChange()
		{
			bool isChecked = _shadows.isChecked;

			Debug.Log("Shadows: " + isChecked);

			Config.enableShadows = isChecked;
		}
    } // UIOptions

} // Vellatix
