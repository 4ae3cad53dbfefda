/*
 * Follow-up to a positive rating: logs the event and offers to rate now, later or never. Each
 * choice updates the saved prompt state in UIRateUs and then calls the continuation.
 */
using System;
using Vellatix;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIRateUsYes : UnityEngine.MonoBehaviour
    {
        private void OnShowArgs(object arg)
        {
            Analytics.AnalyticsHelper.CheckRateUsYes();
            onContinue = arg as Action;
        }

        private void G_RateNow()
        {
            // MaxValue time and session -1 are the same pair that G_AskNever writes, marking the
            // prompt as finished for good.
            UIRateUs.LastTimeShown = DateTime.MaxValue;
            UIRateUs.LastSessionShown = -1;
            UnityEngine.Application.OpenURL(Assets.GetSingleton<ProductInfo>().appUrl);
            if (onContinue != null) {
                onContinue();
            }
        }

        private void G_AskLater()
        {
            // The continuation runs only inside the callback, after the current time and session
            // count are saved.
            Analytics.AnalyticsHelper.GetSessionCount(sessionsCount => {
                UIRateUs.LastTimeShown = DateTime.Now;
                UIRateUs.LastSessionShown = Convert.ToInt32(sessionsCount);
                if (onContinue != null) {
                    onContinue();
                }
            });
        }

        private void G_AskNever()
        {
            UIRateUs.LastTimeShown = DateTime.MaxValue;
            UIRateUs.LastSessionShown = -1;
            if (onContinue != null) {
                onContinue();
            }
        }

        private Action onContinue;
    }
}
