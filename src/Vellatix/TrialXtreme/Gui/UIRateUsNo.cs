/*
 * Follow-up to a negative rating: logs the event, then either opens the support contact or just
 * closes. Both answers invoke the callback received at show time.
 */
using System;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIRateUsNo : MonoBehaviour
    {
        private void OnShowArgs(object arg)
        {
            Analytics.AnalyticsHelper.CheckRateUsNo();
            onContinue = arg as Action;
        }

        private Action onContinue;
        
        public void G_Yes()
        {
            // Called before OpenURL takes the player out of the app.
            AdsHelper.DisableShowOnPauseTemporarily();
            Application.OpenURL(ProductInfo.instance.supportEmail);
            if (onContinue != null) {
                onContinue();
            }
        }
        
        public void G_No()
        {
            if (onContinue != null) {
                onContinue();
            }
        }
    }
}
