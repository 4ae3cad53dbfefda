using System;
using UnityEngine;

#if UNITY_IOS
using ChartboostSDK;
#endif

namespace Vellatix.TrialXtreme
{
    public class LeadboltWrapper : AbstractAdsProvider
    {
        [SerializeField] string _appfireworksKeyIOS;
        [SerializeField] string _appfireworksKeyAndroid;

        public override void InitProvider()
        {
        }

        private void OnEnable()
        {
        }

        private void OnDisable()
        {
        }

        void onModuleFailedEvent(string placement, string error, bool cached)
        {
            Debug.LogError("LEADBOLT:::LOAD FAILED");
            GoNextProvider();
        }

        void GoNextProvider()
        {
            FireAdFailed();
        }

        public override void PreloadFullscreen()
        {
            AdRequested();
        }

        public override void ShowFullscreen(Action callBack)
        {
        }

        private void OnModuleLoaded()
        {
            Debug.Log("LEADBOLT:::MODULE LEADED!!!");
        }

        public override void WaitCachedAndShow()
        {
            ShowFullscreen();
        }
    }
}
