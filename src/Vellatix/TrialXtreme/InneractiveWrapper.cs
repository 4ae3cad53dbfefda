/*
 * Inneractive provider that reports failure on every show request and then runs the callback.
 * Offerwall and wait-and-show requests both go through ShowFullscreen; init and preload do
 * nothing.
 */
namespace Vellatix.TrialXtreme
{
    using System;
    using UnityEngine;

    /// <summary>
    ///	Inneractive integration. It is offer-walls provider.
    /// </summary>
    public class InneractiveWrapper : AbstractAdsProvider
    {
        public override void ShowOfferwall()
        {
            this.ShowFullscreen(null);
        }

        #region Public

        public override void InitProvider()
        {
        }

        public override void ShowFullscreen(Action callBack)
        {
            // Failure is raised before the callback runs, so listeners see it first.
            FireAdFailed();
            if (callBack != null) {
                callBack();
            }
        }

        public override void PreloadFullscreen()
        {
        }

        public override void WaitCachedAndShow()
        {
            this.ShowFullscreen(null);
        }

        #endregion // Public
    }
}
