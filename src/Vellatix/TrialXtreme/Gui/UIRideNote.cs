/*
 * Lets other code set the text and alpha of one serialized label.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIRideNote : MonoBehaviour
    {
        [SerializeField]
        private UILabel label;

        public void UpdateText(string text)
        {
            label.text = text;
        }

        public void UpdateAlpha(float alphaValue)
        {
            label.alpha = alphaValue;
        }
    }
}
