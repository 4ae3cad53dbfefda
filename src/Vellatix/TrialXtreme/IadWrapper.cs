namespace Vellatix.TrialXtreme
{
    using System;
    using UnityEngine;

    /// <summary>
    ///     iAd integration. (iOS only)
    /// </summary>
    public class IadWrapper : AbstractAdsProvider
    {
        /// <summary>
        ///     Only preload for other ads providers.
        /// </summary>
        bool _onlyPreload = false;

        /// <summary>
        ///     Not implemented.
        /// </summary>
        public override void InitProvider()
        {
        }

        /// <summary>
        ///     No need to implement. Only for iOS.
        /// </summary>
        public override void PreloadFullscreen()
        {
        }

        /// <summary>
        ///     No need to implement. Only for iOS.
        /// </summary>
        public override void ShowFullscreen(Action callBack)
        {
        }

        /// <summary>
        ///     No need to implement. Only for iOS.
        /// </summary>
        public override void WaitCachedAndShow()
        {
        }
    }
}
