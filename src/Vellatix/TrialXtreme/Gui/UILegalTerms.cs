/*
 * Legal terms screen. It receives a continuation when shown, opens the terms or privacy page with
 * ads-on-pause suppressed for a while, and on OK records the app version and runs the
 * continuation.
 */
using Vellatix.Analytics;
using Vellatix.Gui;
using UnityEngine;
using System;

namespace Vellatix.TrialXtreme.Gui
{
    using Analytics;

    public class UILegalTerms : MonoBehaviour
    {
        Action _onOk;

        #region MonoBehaviour messages
        void OnShowArgs(object arg) {
            // Any argument that is not an Action leaves _onOk null.
            _onOk = arg as Action;
        }
        #endregion

        void G_ShowTerms() {
            Debug.Log("G_ShowTerms");
            AdsHelper.DisableShowOnPauseTemporarily();
            Application.OpenURL(ProductInfo.instance.licenseUrl);
        }

        void G_ShowPrivacy() {
            Debug.Log("G_ShowPrivacy");
            AdsHelper.DisableShowOnPauseTemporarily();
            Application.OpenURL(ProductInfo.instance.privacyUrl);
        }

        void G_Ok() {
            Debug.Log("G_Ok");

            // A positive stored version stops UILogin's CompleteLogin from showing this screen
            // again.
            Config.legalTermsShownVersion = ProductInfo.AppVersion;
            _onOk();
        }
    }
}
