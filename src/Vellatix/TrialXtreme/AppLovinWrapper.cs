using System;
using UnityEngine;

#if UNITY_IOS
using ChartboostSDK;
#endif

namespace Vellatix.TrialXtreme
{
    public class AppLovinWrapper : AbstractAdsProvider
    {
        [SerializeField] private string iOSKey;

        public override void InitProvider()
        {
            AppLovin.SetUnityAdListener(gameObject.name);
            AppLovin.InitializeSdk();
        }

        void onAppLovinEventReceived(string e)
        {
            if (e.Contains("LOADFAILED"))
            {
                FireAdFailed();
            }
        }

        public override void PreloadFullscreen()
        {
            AdRequested();

            AppLovin.PreloadInterstitial(null);
        }

        public override void ShowFullscreen(Action callBack)
        {
            AppLovin.ShowInterstitial();

            if (callBack != null)
            {
                callBack();
            }
        }

        public override void ShowFullscreenPlacement(string placement, Action callBack)
        {
            AppLovin.ShowInterstitial(placement);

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
