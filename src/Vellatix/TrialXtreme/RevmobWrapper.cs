/*
 * Holds per-platform RevMob app ids for the inspector and fills the ad-provider contract. Of its
 * overrides, only PreloadFullscreen acts, reporting a request through AdRequested; the others and
 * the ad callbacks have empty bodies.
 */
using System;
using UnityEngine;


namespace Vellatix.TrialXtreme {
    public class RevmobWrapper : AbstractAdsProvider {
        /// <summary>
        /// Serialized, so each scene's inspector value replaces these defaults.
        /// </summary>
        [SerializeField] string iosAppId = "YOUR_REVMOB_IOS_APP_ID";
        [SerializeField] string androidAppId = string.Empty;

        public override void InitProvider() {
        }

        public override void PreloadFullscreen() {
            AdRequested ();
        }

        public override void ShowFullscreen(System.Action callBack) {
        }

        private void OnAdDidReceive(string revMobAdType)
        {
        }

        private void AdDidFail(string revMobAdType)
        {
        }

        public override void WaitCachedAndShow()
        {
        }

        public override void ShowOfferwall()
        {
        }
    }
}
