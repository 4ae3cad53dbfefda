/*
 * Shows a splash with a given ad texture. Opening the ad hides the splash and opens the
 * ad-settings link in the browser, while closing only hides it.
 */
using UnityEngine;
using Vellatix.Gui;
using Vellatix;

namespace Vellatix.TrialXtreme.Gui {
    public class UIDeeAd : MonoBehaviour {
        [SerializeField]
        UITexture _adTex;
        [SerializeField]
        GameObject _widgets;

        static UIDeeAd _instance = null;
        public static UIDeeAd instance {
            get {
                return _instance;
            }
        }

        void Start() {
            // instance stays null until Start runs, and the most recently started component
            // becomes the instance.
            _instance = this;
            _widgets.SetActive(false);
        }

        public void ShowDeeAdsSplash(Texture tex) {
            _adTex.mainTexture = tex;
            _widgets.SetActive(true);
        }

        void G_OpenAd() {
            _widgets.SetActive(false);
            Application.OpenURL(AdsController.AdSettings.link);
        }

        void G_Close() {
            _widgets.SetActive(false);
        }
    }
}
