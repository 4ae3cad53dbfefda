namespace Vellatix.TrialXtreme
{
    using UnityEngine;

    /// <summary>
    ///     Advertisement system information.
    /// </summary>
    public class AdsProviderInfo : Asset
    {
        /// <summary>
        ///     Server networks names.
        /// </summary>
        public string serverName;

        /// <summary>
        ///     List of ads supported platforms.
        /// </summary>
        [SerializeField]
        RuntimePlatform[] supportedPlatforms;

        const string PrefabAssetName = "prefab";

        /// <summary>
        ///     Ads provider prefab instance.
        /// </summary>
        AbstractAdsProvider _ads;

        #region Public

        /// <summary>
        ///     Is current platform supported.
        /// </summary>
        public bool isCurrentPlatformSupported
        {
            get
            {
                foreach (var platform in this.supportedPlatforms) {
                    if (Application.platform == platform) {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        ///     Access provider wrapper.
        /// </summary>
        public AbstractAdsProvider provider
        {
            get
            {
                // Null on unsupported platforms, so callers must null-check before use; the prefab
                // is never loaded there.
                if (!this.isCurrentPlatformSupported) return null;
                if (this._ads == null) {
                    // Loaded and cloned once, then cached in _ads; later reads return the same
                    // initialised instance.
                    AbstractAdsProvider adsPrefab = Load<AbstractAdsProvider>(PrefabAssetName);
                    if (adsPrefab == null) {
                        // A missing prefab leaves _ads null, so every later read retries the load
                        // and logs again.
                        global::Debug.LogError("ADS prefab is null");
                        return null;
                    }

                    this._ads = adsPrefab.Clone();
                    // InitProvider runs on the clone, not on the loaded prefab.
                    this._ads.InitProvider();
                }

                return this._ads;
            }
        }

        #endregion // Public
    }
}
