/*
 * Button handlers that log a message and open the license, privacy or support link stored on the
 * ProductInfo asset singleton.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIInfo : MonoBehaviour
    {
        void License() {
            Debug.Log("License");
            Application.OpenURL(Assets.GetSingleton<ProductInfo>().licenseUrl);
        }

        void Privacy() {
            Debug.Log("Privacy");
            Application.OpenURL(Assets.GetSingleton<ProductInfo>().privacyUrl);
        }

        void WriteUs() {
            Debug.Log("WriteUs");
            Application.OpenURL(Assets.GetSingleton<ProductInfo>().supportEmail);
        }
    }
}
