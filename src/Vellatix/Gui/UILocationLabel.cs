/*
 * Fills the UILabel on the same GameObject with the detected country code on Start; if there is no
 * label, nothing is written.
 */
using UnityEngine;

namespace Vellatix.Gui
{
    public class UILocationLabel : MonoBehaviour
    {
        void Start()
        {
            SetLocaleText();
        }

        public void SetLocaleText()
        {
            UILabel label = GetComponent<UILabel>();
            
            if (label)
            {
                label.text = CountryDetection.instance.countryCode;
            }
        }
    }
}
