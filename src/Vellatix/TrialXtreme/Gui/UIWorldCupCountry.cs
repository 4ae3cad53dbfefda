/*
 * Fills one country slot. Init shows the country's flag over a left or right background, and
 * InitBlank hides the flag and shows a question mark instead.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIWorldCupCountry : MonoBehaviour
    {
        [SerializeField] private UITexture _flagteTexture;
        [SerializeField] private GameObject _backgroundLeft;
        [SerializeField] private GameObject _backgroundRight;
        [SerializeField] private GameObject _questionMark;

        public void Init(string country, bool onLeft)
        {
            _questionMark.SetActive(false);
            var flag = CountryDetection.instance.LoadFlag(country);

            // When no flag loads, the error is logged and the texture keeps whatever it showed
            // before.
            if (flag)
            {
                UIUtils.SetTexture(_flagteTexture, flag);
            }
            else
            {
                Debug.LogError("Flag not found for: " + country);
            }

            // Exactly one of the two backgrounds is active, chosen by the side.
            _backgroundLeft.SetActive(onLeft);
            _backgroundRight.SetActive(!onLeft);
        }

        public void InitBlank(bool onLeft)
        {
            _flagteTexture.gameObject.SetActive(false);
            _backgroundLeft.SetActive(onLeft);
            _backgroundRight.SetActive(!onLeft);
            _questionMark.SetActive(true);
        }
    }
}
