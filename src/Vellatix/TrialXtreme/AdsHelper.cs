using System;
using System.Collections;
using Vellatix.TrialXtreme.Gui;
using UnityEngine;

#if UNITY_IOS
using ChartboostSDK;
#endif

using Random = System.Random;

namespace Vellatix.TrialXtreme
{
    public class AdsHelper : MonoBehaviour
    {
        private const float MinimumDeltaTimeBetweenShows = 60 * 1;

        public const string adsDisableKey = "adsDisable";

        [SerializeField] private Vellatix.Gui.UIFrameInfo[] finishFrames;

        private static bool _mainMenuLoaded;
        private static AdsHelper _instance;

        private static int _showOnPauseDisabledFrames;

        private static int _checksIndex = 1;

        private static float _lastTimeShown = -60f;

        private static int _checkSeed = 2;
        private static int _startRaceCount = 3;

        public static bool adsEnabled
        {
            get
            {
                return
                    !Config.needShowTutorial
                    && !Profile.GetBool(adsDisableKey)
                    && GameServer.loggedIn
                    && !Subscription.isActive;
            }
        }

        void Awake()
        {
            if (null == _instance)
                _instance = this;
        }

        void Start()
        {
            StartCoroutine(C_ShowAdsOnStart());
        }

        void OnEnable()
        {
            Ride.rideStarted += OnRideStarted;
            UIMenu.mainMenuLoaded += OnMainMenuLoaded;
            UIHelper.pressBack += ShowOnFinishFrame;
            UIHelper.pressNext += ShowOnFinishFrame;
            UIHelper.pressExit += ShowAdsOnExit;
            Vellatix.Gui.UI.currentFrameChanged += DecreaseTempDisableOnPause;
            GameServer.userLogged += OnLoggedIn;
        }

        void OnDisable()
        {
            Ride.rideStarted -= OnRideStarted;
            UIMenu.mainMenuLoaded -= OnMainMenuLoaded;
            UIHelper.pressBack -= ShowOnFinishFrame;
            UIHelper.pressNext -= ShowOnFinishFrame;
            UIHelper.pressExit -= ShowAdsOnExit;
            Vellatix.Gui.UI.currentFrameChanged -= DecreaseTempDisableOnPause;
            GameServer.userLogged -= OnLoggedIn;
        }

        private void OnLoggedIn()
        {
            if (Config.globalSettings.ContainsKey("adsStartIndex"))
                _checksIndex = (int)Config.globalSettings["adsStartIndex"];

            if (Config.globalSettings.ContainsKey("adsStartRace"))
                _startRaceCount = (int)Config.globalSettings["adsStartRace"];

            if (Config.globalSettings.ContainsKey("adsShowRate"))
                _checkSeed = (int)Config.globalSettings["adsShowRate"];

            Debug.Log("ADS:" + _checksIndex + ":" + _startRaceCount + ":" + _checkSeed);
        }

        private IEnumerator C_ShowAdsOnStart()
        {
            while (!_mainMenuLoaded || !AdsController.inited)
            {
                yield return null;
            }

            yield return new WaitForSeconds(1);

            ShowAds();
        }

        public static void DisableShowOnPauseTemporarily()
        {
            _showOnPauseDisabledFrames = 1;
        }

        public static void DisableShowOnPauseTemporarily(int framesCount)
        {
            _showOnPauseDisabledFrames = framesCount;
        }

        private void DecreaseTempDisableOnPause(Vellatix.Gui.UIFrameInfo obj)
        {
            _showOnPauseDisabledFrames--;

            if (_showOnPauseDisabledFrames < 0)
            {
                _showOnPauseDisabledFrames = 0;
            }
        }

        public static void DisableShowOnPauseByTime()
        {
            _lastTimeShown = Time.realtimeSinceStartup;
        }

        void OnApplicationPause(bool paused)
        {
            if (_showOnPauseDisabledFrames > 0)
            {
                return;
            }

            if (!paused)
            {
                ShowAdsOnPause();
            }
            else if (adsEnabled)
            {
                AdsController.PreloadFullscreen();
            }
        }

        private static void OnMainMenuLoaded()
        {
            _mainMenuLoaded = true;
        }

        private static void OnRideStarted(Ride ride)
        {
            if (adsEnabled)
            {
                AdsController.PreloadFullscreen();
            }
        }

        private static void ShowAds()
        {
            ShowAds(String.Empty);
        }

        private static void ShowAdsOnExit()
        {
            ShowAds("ExitFromLevel");
        }

        private static void ShowAdsOnPause()
        {
            ShowAds("Focus");
        }

        private static void ShowAds(string placementId)
        {
            Debug.Log("ADS:Try to show");
            if (adsEnabled && Time.realtimeSinceStartup - _lastTimeShown > MinimumDeltaTimeBetweenShows)
            {
                _lastTimeShown = Time.realtimeSinceStartup;
                AdsController.ShowFullscreenPlacement(placementId);
            }
        }

        private void ShowOnFinishFrame(Vellatix.Gui.UIFrameInfo frame)
        {
            if (Config.racesCount < _startRaceCount || !finishFrames.Contains(frame))
            {
                return;
            }

            if (++_checksIndex % _checkSeed == 0)
            {
                ShowAds("LevelFinish");}
        }

        public static bool needShowAdsBetweenLevels
        {
            get
            {
                if (Config.racesCount < _startRaceCount)
                {
                    return false;
                }
                return _checksIndex % _checkSeed == 0 && adsEnabled;
            }
        }

        
    }
}
