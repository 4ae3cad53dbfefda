/*
 * Shows a rate-us prompt and records when it appeared, saving the time as text and the session
 * count as an int in persistent settings. It then passes the user's yes or no to a follow-up
 * frame, along with the continuation callback it received when shown. The follow-up screens also
 * read and write the two static properties.
 */
using System;
using Vellatix.Gui;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIRateUs : MonoBehaviour
    {
        [SerializeField]
        private UIFrameInfo _rateYesFrame;
        [SerializeField]
        private UIFrameInfo _rateNoFrame;

        public static DateTime LastTimeShown
        {
            get
            {
                DateTime time;
                // A missing or unparsable stored value falls back to DateTime.MinValue.
                if (DateTime.TryParse(Registry.settings.GetString("rateUsLastTimeShown", string.Empty), out time)) {
                    return time;
                }
                return DateTime.MinValue;
            }
            set
            {
                Registry.settings.Set("rateUsLastTimeShown", value.ToString());
            }
        }

        public static int LastSessionShown
        {
            get { return Registry.settings.GetInt("rateUsLastSessionShown", 0); }
            set { Registry.settings.Set("rateUsLastSessionShown", value); }
        }
        
        private void OnShowArgs(object arg)
        {
            Analytics.AnalyticsHelper.CheckFirstTimeRateUs();
            onContinue = arg as Action;

            // Both values are written only when the asynchronous session count arrives, not at
            // show time.
            Analytics.AnalyticsHelper.GetSessionCount(sessionsCount => {
                LastTimeShown = DateTime.Now;
                LastSessionShown = Convert.ToInt32(sessionsCount);
            });
        }

        private Action onContinue;
        
        public void G_Yes()
        {
            _rateYesFrame.Show(onContinue);
        }
        
        public void G_No()
        {
            _rateNoFrame.Show(onContinue);
        }
    }
}
