/*
 * Static front for in-app billing. Once the game server reports a login, a BillingAndroid backend
 * is created, and purchase, restore and inventory calls are forwarded to it. SKUs requested before
 * the backend exists are kept in a shared list and queried when the backend reports billing
 * support. Product prices are cached per name and fall back to the price on the InappItem asset
 * when the store has none. Calls made without a backend fail through their callbacks or return
 * fallback data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Vellatix.Json;
using UnityEngine;
using System.Text.RegularExpressions;

namespace Vellatix.TrialXtreme {
    public class Billing : MonoBehaviour {
        public enum EventType {
            Success,
            Fail,
            Cancel
        }

        public class ProductValue {
            public string name;
            public string currency;
            private string _price;
            private float _floatPrice;

            public ProductValue() {
            }

            public ProductValue(string name, string currency, string price, string floatPrice) {
                this.name = name;
                this.currency = currency;
                this.price = price;
                // Runs after the price setter, so a non-empty floatPrice replaces the number
                // parsed from price, and an unparseable one leaves 0.
                if (!String.IsNullOrEmpty(floatPrice)) {
                    try {
                        _floatPrice = Single.Parse(floatPrice);
                    }
                    catch (Exception) {
                        _floatPrice = 0f;
                    }
                }
            }

            public string price {
                get { return _price; }
                set {
                    if (value != null) {
                        // Strips every run of characters other than digits, '+' and '.', then
                        // reformats with two decimals. For example, "$0.99" becomes "0.99" and
                        // parses to 0.99. A value with nothing numeric left makes Single.Parse
                        // throw out of the setter.
                        var regex = new Regex(@"[^\d+\.]+");
                        _floatPrice = Single.Parse(regex.Replace(value, string.Empty));
                        _price = _floatPrice.ToString("N2");
                    } else {
                        _price = null;
                        _floatPrice = 0;
                    }
                }
            }

            public float floatPrice {
                get { return _floatPrice; }
            }
        }

        public static event System.Action<bool> purchaseInProgress;

        /// <summary>
        /// Starts as an empty delegate, so BillingAndroid can invoke it without a null check.
        /// </summary>
        public static Action queryInventoryCompleted = () => { };

        public static Dictionary<string, ProductValue> _products = new Dictionary<string, ProductValue>();
        private static IBilling instance { get; set; }

        /// <summary>
        /// Starts initialisation while no backend exists. The backend is static and shared by every
        /// Billing component.
        /// </summary>
        private void OnEnable() {
            if (instance == null)
            {
                StartCoroutine(C_InitAfterSocial());
            }
        }

        static IEnumerator C_InitAfterSocial()
        {
            // Waits a frame at a time until the game server reports a login, and only then builds
            // the backend.
            while(!GameServer.loggedIn)
            {
                yield return null;
            }

            instance = new BillingAndroid();
            if (instance != null)
            {
                // Once the store confirms billing support, queries whatever SKUs have been
                // collected so far.
                instance.billingIsSupported += () => {
                    instance.QueryInventory(_skusToProcess);
                };

                instance.purchaseInProgress += (bool inProgress) => {
                    if (purchaseInProgress != null)
                    {
                        purchaseInProgress(inProgress);
                    }
                };
            }
        }

        public static void Buy(InappItem item, System.Action<bool> onComplete, System.Action<string> onFailed, System.Action<string> onCancelled) {
            if (instance != null)
            {
                instance.Buy(item, onComplete, onFailed, onCancelled);
            }
            else
            {
                Debug.LogError("No billing instance while buying " + item.name);
                onFailed("Billing instance is missing");
            }
        }

        public static void RestorePurchases(Action onSuccess, Action<string> onFail) {
            if (instance != null)
            {
                instance.RestorePurchases(onSuccess, onFail);
            }
            else
            {
                onFail("No billing instance while restoring purchases.");
                Debug.LogError("No billing instance while restoring purchases.");
            }
        }

        private static List<string> _skusToProcess;
        public static void QueryInventory(List<string> newSKUs) //trick for android billing library warning (qurey inventory to android maust be invoked after app launch)
        {
            // newSKUs must not be null. Each SKU is added once, and without a backend the list
            // waits for billing support.
            if (_skusToProcess == null) {
                _skusToProcess = new List<string>();
            }

            newSKUs.ForEach(sku => _skusToProcess.AddIfUnique(sku));

            if (instance != null)
            {
                instance.QueryInventory(_skusToProcess);
            }
        }


        public static ProductValue GetProduct(string productName)
        {
            // Without a backend, a new uncached value is built from the asset price with currency
            // "USA", or an empty value if no asset matches.
            if (instance == null)
            {
                var inappItem = Assets.GetItem<InappItem>(productName);
                if (inappItem != null) {
                    return new ProductValue(productName, "USA", inappItem.price.ToString(), inappItem.price.ToString());
                }
                return new ProductValue();
            }
            // With a backend, the first lookup of a name caches its result, fallback included, and
            // later calls return that entry unchanged.
            if (!_products.ContainsKey(productName)) {
                string currency;
                string price;
                string floatPrice;
                if (instance.GetCurrencyValues(productName, out currency, out price, out floatPrice)) {
                    _products.Add(productName, new ProductValue(productName, currency, price, floatPrice));
                } else {
                    var inappItem = Assets.GetItem<InappItem>(productName);
                    if (inappItem != null) {
                        _products.Add(productName, new ProductValue(productName, "USA", inappItem.price.ToString(), inappItem.price.ToString()));
                    }  else {
                        _products.Add(productName, new ProductValue());
                    }

                }
            }
            return _products[productName];
        }

        public static bool isInventoryQueryOk
        {
            get
            {
                // False while no backend exists.
                return instance != null && instance.IsInventoryQueryOk();
            }
        }
    }
}
