/*
 * Keeps a shared profile of keys and values, offers typed reads of it, and applies incoming change
 * sets while raising events. Each read first passes its key through an optional asset, then asks
 * the shared JsonHash for a value with a fixed default of false, zero or null. The file also
 * declares special-offer types and a resource cache that runs its loader once and hands the result
 * to every waiting caller.
 */
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;

using Object = UnityEngine.Object;
using Vellatix.Json;
using Vellatix.Social;

namespace Vellatix
{
    #region SpecialOffers
    /// <summary>
    /// These offer types only pass their JSON hash to SpecialOffer, so they differ from it by type
    /// alone.
    /// </summary>
    public class SpecialOfferRaceForCashBonus : SpecialOffer
    {
        public SpecialOfferRaceForCashBonus(JsonHash hash) : base(hash) { }
    }

    public class SpecialOfferSaleAll : SpecialOffer
    {
        public SpecialOfferSaleAll(JsonHash hash) : base(hash) { }
    }

    public class SpecialOfferTournamentBonus : SpecialOffer
    {
        public SpecialOfferTournamentBonus(JsonHash hash) : base(hash) { }
    }
    #endregion // SpecialOffers

    #region Profile Context
    public static class Profile
    {
        static JsonHash _hash;
        public static event System.Action<Asset> assetChanged;
        public static event System.Action<string, object> keyChanged;

        /// <summary>
        /// Creates the shared hash on first use, so later calls return the instance that
        /// ApplyChanges writes into.
        /// </summary>
        public static JsonHash Get()
        {
            if (_hash == null) _hash = new JsonHash();
            return _hash;
        }

        /// <summary>
        /// With an asset that tests true, the asset rewrites the key; otherwise the plain key is
        /// used unchanged.
        /// </summary>
        public static string ComposeKey(string key, Asset asset = null)
        {
            return asset ? asset.ComposedKey(key) : key;
        }

        public static void CleanupCache()
        {
            _hash.Clear();
        }

        public static object GetObject(string key, Asset asset = null)
        {
            return Get()[ComposeKey(key, asset)];
        }

        public static T GetAsset<T>(string key, T def, Asset asset = null) where T : Asset
        {
            return Get().GetAsset(ComposeKey(key, asset), def);
        }

        public static bool GetBool(string key, Asset asset = null)
        {
            return Get().GetBool(ComposeKey(key, asset), false);
        }

        public static int GetInt(string key, Asset asset = null)
        {
            return Get().GetInt(ComposeKey(key, asset), 0);
        }

        public static long GetLong(string key, Asset asset = null)
        {
            return Get().GetLong(ComposeKey(key, asset), 0L);
        }

        public static double GetDouble(string key, Asset asset = null)
        {
            return Get().GetDouble(ComposeKey(key, asset), 0d);
        }

        public static float GetSingle(string key, Asset asset = null)
        {
            return Get().GetSingle(ComposeKey(key, asset), 0f);
        }

        public static string GetString(string key, Asset asset = null)
        {
            return Get().GetString(ComposeKey(key, asset), null);
        }

        public static T GetCoding<T>(string key, T def, Asset asset = null) where T : ICoding
        {
            return Get().GetCoding(ComposeKey(key, asset), def);
        }

        public static void ApplyChanges(JsonHash changes)
        {
            global::Debug.Log("Profile apply changes");
            var p = Get();

            foreach (var map in changes)
            {
                object value;
                // An entry is skipped when the key exists and the incoming value is null or equal
                // to the stored one, so coins=5 arriving while coins is 5 raises no events; a null
                // for an absent key is still written.
                if (p.TryGetValue(map.Key, out value) && (map.Value == null || map.Value.Equals(value))) continue;

                p.Set(map.Key, map.Value);

                // A key like car@color splits at '@', and car is looked up as an asset; when
                // found, asset listeners fire before keyChanged.
                if (map.Key.Contains("@"))
                {
                    var pair = map.Key.Split('@');
                    var asset = Assets.GetItem<Asset>(pair[0]);
                    if (asset)
                    {
                        if (assetChanged != null) assetChanged(asset);
                        asset.__FireProfileChanged();
                    }
                }

                if (keyChanged != null) keyChanged(map.Key, map.Value);
            }

            // The whole change set is forwarded, including entries skipped above as unchanged.
            global::GameOfWhales.Instance.Profile((IDictionary<string, object>)changes);
        }
        
        /// <summary>
        /// Extension wrappers, so asset.ProfileGetInt(k) equals Profile.GetInt(k, asset).
        /// </summary>
        public static int ProfileGetInt(this Asset asset, string key)
        {
            return GetInt(key, asset);
        }
        
        public static float ProfileGetSingle(this Asset asset, string key)
        {
            return GetSingle(key, asset);
        }
        
        public static bool ProfileGetBool(this Asset asset, string key)
        {
            return GetBool(key, asset);
        }
        
        public static string ProfileGetString(this Asset asset, string key)
        {
            return GetString(key, asset);
        }
        
        public static T ProfileGetCoding<T>(this Asset asset, string key, T def) where T : ICoding
        {
            return GetCoding<T>(key, def, asset);
        }
    }
    #endregion // Profile Context

    #region Resources loading
    /// <summary>
    /// Serves a value from memory after one callback-style load; a null _wait means no load is
    /// running.
    /// </summary>
    public class CachedResource<T> where T : class
    {
        T _value;
        // event
        event System.Action<T> _wait;
        System.Action<System.Action<T>> _load;

        public CachedResource(System.Action<System.Action<T>> loadAction)
        {
            _load = loadAction;
        }

        /// <summary>
        /// Only drops the stored value; a load already running still completes and stores its
        /// result.
        /// </summary>
        public void Clear()
        {
            _value = null;
        }

        /// <summary>
        /// A cached value is returned at once; otherwise the first caller starts the load and later
        /// callers queue on _wait.
        /// </summary>
        public void Get(System.Action<T> completed)
        {
            if (_value != null)
            {
                completed(_value);
            }
            else
            {
                if (_wait == null)
                {
                    // Queued before the loader runs, so a loader that answers synchronously still
                    // reaches this caller.
                    _wait += completed;
                    _load.Invoke(res =>
                    {
                        // If the loader yields null nothing is cached, and the next Get starts a
                        // fresh load.
                        _value = res;
                        if (_wait != null)
                        {
                            _wait.Invoke(_value);
                            _wait = null;
                        }
                    });
                }
                else
                {
                    _wait += completed;
                }
            }
        }
    }
    #endregion // Resources loading
}
