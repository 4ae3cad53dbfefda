/*
 * Plays a hint animation until the player clicks it once. The dismissal is stored in settings
 * under _hintKey, so later loads stop the animation in Awake.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UITutorialAnimation : MonoBehaviour
    {
        [SerializeField]
        private Animation _animation = null;
        [SerializeField]
        private string _hintKey = null;

        /// <summary>
        /// Defaults to true when the key is absent. The setter calls PlayerPrefs.Save right away,
        /// so the dismissal is persisted at once.
        /// </summary>
        private bool _showAnimation {
            get { return Registry.settings.GetBool(_hintKey, true); }
            set { Registry.settings.Set(_hintKey, value); PlayerPrefs.Save(); }
        }

        private void Awake()
        {
            if (_showAnimation)
            {
                _animation.Play();
            }
            else
            {
                _animation.Stop();
            }
        }

        private void OnClick()
        {
            _showAnimation = false;
            _animation.Stop();
        }
    }
}
