using System;
using UnityEngine;

#if UNITY_IOS
using ChartboostSDK;
#endif

namespace Vellatix.TrialXtreme
{
    public class HeyzapWrapper : AbstractAdsProvider
    {
        public override void InitProvider()
        {
        }

        public override void PreloadFullscreen()
        {
            AdRequested();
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
    }
}
