/*
 * Chooses, hosts and drives the active ad provider, and offers static entry points that forward to
 * the last-awakened instance. On Start, a forced provider is used straight away. Otherwise a
 * coroutine waits until the server has logged in and reported a country. It then either falls back
 * to the default provider, when the country is empty or "xx", or asks the server for advertisement
 * settings and maps the provider name to an inspector entry. Provider failures step through the
 * settings' fallbacks. The offerwall provider is kept apart and survives provider switches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
    public class AdsController : MonoBehaviour
    {
        /// <summary>
        /// Links a provider name, as sent in server settings, to its provider info; names are
        /// matched case-insensitively.
        /// </summary>
        [Serializable]
        public class AdsKey
        {
            public string key;
            public AdsProviderInfo ads;
        }

        /// <summary>
        /// Set only at the end of C_WaitForCountryCode, once the settings request is sent rather
        /// than when it answers; the forced-provider path leaves it false. AdsHelper waits on it
        /// before its first ad.
        /// </summary>
        public static bool inited;

        [SerializeField] private AdsProviderInfo _defaultIOSAds;
        [SerializeField] private AdsProviderInfo _defaultAndroidAds;
        [SerializeField] private AdsProviderInfo _offerwallProviderInfo;
        /// <summary>
        /// When assigned, InitAdsProvider uses it directly and skips the country wait and the
        /// server settings.
        /// </summary>
        [SerializeField] private AdsProviderInfo _forceProviderInfo;

        [SerializeField] private AdsKey[] _adsKeys;

        /// <summary>
        /// Holds the first settings entry received; it stays null on the default-country path, so
        /// fallback switching and DeeAdWrapper see nothing.
        /// </summary>
        private static AdvertisementSettings _adSettings;

        private static AbstractAdsProvider _provider;
        private static AbstractAdsProvider _offerwallProvider;

        /// <summary>
        /// Answer for unknown provider names, null settings and provider infos without a provider;
        /// it returns the Android entry on every platform.
        /// </summary>
        private AdsProviderInfo defaultAds
        {
            get { return _defaultAndroidAds; }
        }

        public static AdvertisementSettings AdSettings
        {
            get { return _adSettings; }
        }

        public enum EventType
        {
            PreloadFullscreen,
            ShowFullscreen
        }

        /// <summary>
        /// Assigned in Awake; the static wrappers dereference it, so they need an awakened
        /// controller.
        /// </summary>
        private static AdsController _instance = null;

        void Awake()
        {
            _instance = this;
        }

        void Start()
        {
            // DontDestroyOnLoad only applies to root objects, so a parented controller relies on
            // its parent instead.
            if (transform.parent == null)
            {
                DontDestroyOnLoad(this);
            }

            InitAdsProvider();
        }

        void OnEnable()
        {
            Messenger.AddListener<Action>(EventType.ShowFullscreen, OnShowFullscreen);
            AbstractAdsProvider.AdFailed += OnAdFailed;
        }

        void OnDisable()
        {
            Messenger.RemoveListener<Action>(EventType.ShowFullscreen, OnShowFullscreen);
            AbstractAdsProvider.AdFailed -= OnAdFailed;
        }

        private void OnAdFailed()
        {
            // Each failure takes the next fallback name; once none are left, the failing provider
            // stays active.
            if (_adSettings != null && _adSettings.IsAnyFallbackLeft)
            {
                InitProvider(GetProviderInfoByProviderName(_adSettings.FallbackProvider()));
            }
        }

        private IEnumerator C_WaitForCountryCode()
        {
            Debug.Log("ADS: Wait for country code!");
            // Polls once per frame until both the country and the login are available.
            while (string.IsNullOrEmpty(GameServer.County) || !GameServer.loggedIn)
            {
                yield return null;
            }

            Debug.Log("ADS: Finish of waiting for country code!");

            // An empty country or "xx" in any case counts as unknown and selects the default
            // provider without a server request.
            if (string.IsNullOrEmpty(GameServer.County) || GameServer.County.ToLower() == "xx")
            {
                UpdateAdsProvider(null);
            }
            else
            {
                GameServer.GetAdvertisementSettings(OnAdvertisementSettingsReceived);
            }

            inited = true;
        }

        private void OnAdvertisementSettingsReceived(IList<AdvertisementSettings> settings)
        {
            // Only the first entry is used; an empty list selects the default provider.
            if (settings.Count > 0)
            {
                _adSettings = settings[0];
                UpdateAdsProvider(settings[0]);
            }
            else
            {
                UpdateAdsProvider(null);
            }
        }

        /// <summary>
        /// Linear search; for example, "Chartboost" matches key "chartboost". When nothing matches,
        /// the default provider info is returned.
        /// </summary>
        private AdsProviderInfo GetProviderInfoByProviderName(string name)
        {
            foreach (AdsKey adsKey in _adsKeys)
            {
                if (adsKey.key.ToLower() == name.ToLower())
                {
                    return adsKey.ads;
                }
            }

            return defaultAds;
        }

        private void UpdateAdsProvider(AdvertisementSettings settigns)
        {
            if (settigns == null)
            {
                InitProvider(defaultAds);
                return;
            }

            Debug.Log("ADS: Update ADs procvider with provider name: " + settigns.provider);

            InitProvider(GetProviderInfoByProviderName(settigns.provider));
        }

        /// <summary>
        /// The guards here and below drop requests made before any provider is set.
        /// </summary>
        private void OnShowFullscreenPlacement(string placementId, System.Action callBack = null)
        {
            if (_provider == null)
            {
                return;
            }
            _provider.ShowFullscreenPlacement(placementId, callBack);
        }

        private void OnShowFullscreen(Action callback)
        {
            if (_provider == null)
            {
                return;
            }
            _provider.ShowFullscreen(callback);
        }

        private void OnPreloadFullscreen()
        {
            if (_provider == null)
            {
                return;
            }
            _provider.PreloadFullscreen();
        }

        private void WaitCacheAndShow()
        {
            if (_provider == null)
            {
                return;
            }
            _provider.WaitCachedAndShow();
        }

        private void OnShowOfferwall()
        {
            if (_offerwallProvider == null)
            {
                return;
            }
            _offerwallProvider.ShowOfferwall();
        }

        #region static methods

        public static void ShowFullscreenPlacement(string placementId, System.Action callBack = null)
        {
            _instance.OnShowFullscreenPlacement(placementId, callBack);
        }

        public static void ShowFullscreen(Action callback = null)
        {
            _instance.OnShowFullscreen(callback);
        }

        public static void PreloadFullscreen()
        {
            _instance.OnPreloadFullscreen();
        }

        public static void WaitAndShow()
        {
            _instance.WaitCacheAndShow();
        }

        public static void ShowOfferwall()
        {
            _instance.OnShowOfferwall();
        }

        #endregion

        #region main

        public void InitAdsProvider()
        {
            // Repeated calls after a completed country wait do nothing.
            if (!inited)
            {
                if (_forceProviderInfo != null)
                {
                    InitProvider(_forceProviderInfo);
                }
                else
                {
                    StartCoroutine(C_WaitForCountryCode());
                }
            }
        }

        /// <summary>
        /// Replaces the active provider. The old provider's GameObject is destroyed, a new one is
        /// picked (falling back to the default), and both it and the offerwall provider are
        /// reparented under this controller.
        /// </summary>
        public void InitProvider(AdsProviderInfo adsInfo)
        {
            if (adsInfo == null)
            {
                return;
            }
            Debug.Log("AD::InitProvider::" + adsInfo.name);

            // Skips destroying the previous provider when it is also the offerwall provider, which
            // must outlive switches.
            if (_provider != null && _provider != _offerwallProvider)
            {
                Destroy(_provider.gameObject);
                _provider = null;
            }

            _provider = adsInfo.provider;

            if (_provider == null)
            {
                _provider = defaultAds.provider;
            }

            if (_provider != null)
            {
                // Reparenting keeps the provider alive alongside the persistent controller.
                _provider.transform.parent = transform;
            }

            if (_offerwallProviderInfo != null)
            {
                _offerwallProvider = _offerwallProviderInfo.provider;
                if (_offerwallProvider != null)
                {
                    _offerwallProvider.transform.parent = transform;
                }
            }
        }

        #endregion
    }
}
