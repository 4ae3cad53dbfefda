/*
 * Hides its target object when the profile flag is set.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIAdsRemove : MonoBehaviour
    {
        [SerializeField]
        private GameObject _gameObjectToOff;

        private void OnShow ()
        {
            // The object is active only when the flag is false.
            _gameObjectToOff.SetActive(!Profile.GetBool("adsDisable"));
        }
    }
}
