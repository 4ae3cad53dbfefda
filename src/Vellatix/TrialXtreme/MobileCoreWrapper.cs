using System;
using UnityEngine;

#if UNITY_IOS
using ChartboostSDK;
#endif

namespace Vellatix.TrialXtreme
{
    public class MobileCoreWrapper : AbstractAdsProvider
    {
        [SerializeField] private string devHash = "YOUR_MOBILECORE_DEV_HASH";

        public override void InitProvider()
        {
        }

        public override void PreloadFullscreen()
        {
        }

        public override void ShowFullscreen(Action callBack)
        {
            if (callBack != null)
            {
                callBack();
            }
        }

        public override void WaitCachedAndShow()
        {
            ShowFullscreen();
        }

        public void OnConfirmation(string responseString)
        {
        }
    }
}
