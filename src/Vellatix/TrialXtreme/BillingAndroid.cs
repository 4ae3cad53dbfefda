/*
 * Wraps the Google in-app billing plugin. The constructor subscribes to the plugin's static events
 * and forwards each to a private delegate field, and Buy and RestorePurchases swap those fields to
 * route results to the current caller. Purchases awaiting verification are sent to the game server
 * for registration, then consumed unless non-consumable, and reported to analytics. Inventory
 * results sort owned purchases into subscriptions, remove_ads items and consumables, and merge the
 * store's product list used for prices. _isInventoryQueryOk drops to false when a query starts and
 * rises when the inventory callback arrives, whether it succeeded or failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vellatix.Json;
using Vellatix.TrialXtreme;

namespace Vellatix.TrialXtreme {
    public partial class BillingAndroid : IBilling
    {
        /// <summary>
        /// Store product data kept across inventory queries. RegisterPurchase refuses to run while
        /// it is null or empty.
        /// </summary>
        private List<GoogleSkuInfo> _productList;
        
        /// <summary>
        /// Per-operation handlers. The plugin events call whatever is stored here at the moment
        /// they fire, so each Buy or restore replaces the previous caller's handlers.
        /// </summary>
        private Action<GooglePurchase> _onPurchaseSucceededEvent;
        private Action<string, int> _onPurchaseFailedEvent;
        private Action<string, string> _onPurchaseCompleteAwaitingVerificationEvent;
        private Action<string> _onQueryInventoryFailed;
        private Action<List<GooglePurchase>, List<GoogleSkuInfo>> _onQueryInventorySuccess;

        public event Action billingIsSupported;
        public event Action<bool> purchaseInProgress;

        private bool isInited;
        private bool isSupported;
        private bool _isInventoryQueryOk;

        private const string androidPublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

        public BillingAndroid()
        {
            // A purchase counts as a subscription when its payload is "subs" or its product id
            // contains "_subs". Such purchases are recorded with the helper before any
            // per-operation handler runs.
            GoogleIABManager.purchaseSucceededEvent += (GooglePurchase googlePurchase) =>
            {
                if (googlePurchase.developerPayload == "subs" || googlePurchase.productId.IndexOf("_subs") >= 0)
                {
                    BillingAndroidHelper.instance.AddSubscription(googlePurchase);
                }
				
                if (_onPurchaseSucceededEvent != null)
                {
                    _onPurchaseSucceededEvent(googlePurchase);
                }
            };
			
            GoogleIABManager.purchaseFailedEvent += (string error, int data) =>
            {
                if (_onPurchaseFailedEvent != null)
                {
                    _onPurchaseFailedEvent(error, data);
                }
            };
			
            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += (string data, string signature) =>
            {
                if (_onPurchaseCompleteAwaitingVerificationEvent != null)
                {
                    _onPurchaseCompleteAwaitingVerificationEvent(data, signature);
                }
            };

            GoogleIABManager.queryInventorySucceededEvent += (List<GooglePurchase> googlePurchases, List<GoogleSkuInfo> googleSKUs) =>
            {
                if (_onQueryInventorySuccess != null)
                {
                    _onQueryInventorySuccess(googlePurchases, googleSKUs);
                }
            };

            GoogleIABManager.queryInventoryFailedEvent += (string error) =>
            {
                if (_onQueryInventoryFailed != null) {
                    _onQueryInventoryFailed(error);
                }
            };
			
            // Default inventory handlers. RestorePurchases replaces them for its own query and
            // reinstates these afterwards.
            _onQueryInventorySuccess = OnQueryInventorySuccess;
            _onQueryInventoryFailed = OnQueryInventoryFail;

            GoogleIABManager.billingSupportedEvent += () =>
            {
                // Automatic signature checks stay off in normal use. RestorePurchases turns them
                // on only for its own query.
                GoogleIAB.setAutoVerifySignatures(false); //true - AUTO, false - MANUAL
				
                Debug.LogError("GOOGLE BILLING IS SUPPORTED!!!!!!!!!!!!");
				
                // If nothing has subscribed to billingIsSupported yet, the backend queries on its
                // own, using only the SKUs from the InappItem assets.
                if (this.billingIsSupported != null)
                {
                    this.billingIsSupported();
                }
                else {
                    QueryInventory(null);
                }
            };
			
            GoogleIABManager.billingNotSupportedEvent += (string error) =>
            {
                Debug.LogError("GOOGLE BILLING IS NOT SUPPORTED: " + error);
            };

            // init is called last, so every handler is already attached when the plugin begins
            // reporting.
            GoogleIAB.init(androidPublicKey);
        }

        public void QueryInventory(List<string> newSKUs)
        {
            // The query covers every InappItem asset name plus the given SKUs, which may be null.
            // Duplicates are not removed here.
            var skuIds = Assets.GetItems<InappItem>().Select(inappItem => inappItem.name).ToList();
			
            if (newSKUs != null) {
                skuIds.AddRange(newSKUs);
            }
			
            Debug.LogError("PRODUCT IDS: " + ArrayUtils.PrintAll(skuIds));
            // Reset before the request, so IsInventoryQueryOk stays false until a success or
            // failure callback arrives.
            _isInventoryQueryOk = false;
            GoogleIAB.queryInventory(skuIds.ToArray());
        }

        void OnQueryInventorySuccess(List<GooglePurchase> googlePurchases, List<GoogleSkuInfo> googleSKUs)
        {
            OnQueryInventorySuccess(googlePurchases, googleSKUs, false);
        }

        void OnQueryInventorySuccess(List<GooglePurchase> googlePurchases, List<GoogleSkuInfo> googleSKUs, bool registerPurchase)
        {
            Debug.LogError("GOOGLE PURCHASES: " + (googlePurchases == null ? null : ArrayUtils.PrintAll(googlePurchases.Select(p => p.productId).ToArray())));
            Debug.LogError("GOOGLE PURCHASES full: " + (googlePurchases == null ? null : ArrayUtils.PrintAll(googlePurchases.Select(p => p.ToString()).ToArray())));
            // googlePurchases must not be null here: the logging above tolerates null but ForEach
            // does not.
            googlePurchases.ForEach(p =>
            {
                // Subscriptions are recorded locally and re-registered on the server, whose answer
                // sets Subscription.isActive.
                if (p.developerPayload == "subs" || p.productId.IndexOf("_subs") >= 0)
                {
                    BillingAndroidHelper.instance.AddSubscription(p);
                    GameServer.RegisterSubscription(
                        p.productId,
                        p.purchaseToken,
                        isActive => Subscription.isActive = isActive,
                        null
                    );
                }
                else if (p.productId.IndexOf("remove_ads") >= 0)
                {
                    // remove_ads purchases are never consumed. They are registered on the server
                    // only on the restore path, where registerPurchase is true.
                    if (registerPurchase) {
                        GameServer.RegisterPurchase(
                            new GooglePurchaseForValidate
                            {
                                productId = p.productId,
                                receipt = p.originalJson,
                                signature = p.signature
                            },
                            verified =>
                            {
                                Debug.Log("Product " + p.productId + " successfully registered on server. Verified: " + verified);
                            },
                            () =>
                            {
                                Debug.LogError("Error registring purchase. Product " + p.productId + " was NOT registered on server.");
                            }
                        );
                    }
                }
                else
                {
                    // Any other owned purchase is consumed so it can be bought again.
                    GoogleIAB.consumeProduct(p.productId);
                }
            });
			
            BillingAndroidHelper.instance.QueringEnds();
            Debug.LogError("GOOGLE SKUS: " + (googleSKUs == null ? null : ArrayUtils.PrintAll(googleSKUs.Select(sku => sku.productId).ToArray())));
			
            // The first non-empty list is taken as is. Later lists only add products whose id is
            // new, so existing entries are kept; for example, old [a, b] and new [b, c] give [a,
            // b, c].
            if (_productList == null || _productList.Count == 0) {
                _productList = googleSKUs;
            }
            else {
                List<GoogleSkuInfo> oldList = _productList;
                _productList = new List<GoogleSkuInfo>();
                _productList.AddRange(oldList);
                googleSKUs.ForEach(sku =>
                {
                    if (oldList.Where(i => i.productId == sku.productId).Count() == 0 ) {
                        _productList.Add(sku);
                    }
                });
            }
			
            _isInventoryQueryOk = true;
            Billing.queryInventoryCompleted();
        }

        void OnQueryInventoryFail(string error)
        {
            Debug.LogError("GOOGLE QUERY INVENTORY ERROR: " + error);
            // Set to true even on failure, so the flag reports that the query finished, not that
            // it succeeded, and waiting code is released.
            _isInventoryQueryOk = true;
            Billing.queryInventoryCompleted();
        }

        public void RegisterPurchase(string purchaseData, string signature, System.Action<bool> onComplete, System.Action<string> onFail, bool nonConsumable)
        {
            Debug.LogError("REGISTER PURCHASE data: " + purchaseData +", signature: " + signature);
			
            // Prices come from the product list, so registration is refused until an inventory
            // query has filled it.
            if (_productList == null || _productList.Count == 0) {
                Debug.LogError("Error registring purchase. Application did't get product list.");
                onFail("Product list is empty");
                return;
            }
			
            JsonHash jsonData = JsonHash.FromString(purchaseData);
            var purchase = new GooglePurchaseForValidate { receipt = purchaseData, signature = signature };

            jsonData.TryGet<string>("productId", out purchase.productId, null);

            if (!purchase.isValid) {
                Debug.LogError("Error registring purchase. Purchase data is not valid");
                onFail("Purchase data is not valid");
                return;
            }
			
            // An id missing from the list falls back to a blank GoogleSkuInfo, whose price and
            // currency are then passed to analytics.
            var selectedSKU = _productList.Where(sku => sku.productId == purchase.productId).FirstOrDefault() ?? new GoogleSkuInfo();
            GameServer.RegisterPurchase(purchase, verified =>
            {
                Debug.Log("Product " + purchase.productId + " successfully registered on server. Verified: " + verified);
                // Consumption waits for the server to accept the purchase, so a failed
                // registration leaves the product owned in the store.
                if (!nonConsumable) {
                    GoogleIAB.consumeProduct(purchase.productId);
                }
                onComplete(verified);
            }, () =>
            {
                Debug.LogError("Error registring purchase. Product " + purchase.productId + " was NOT registered on server.");
                onFail("Product was not registered on server");
            });

            // Analytics are sent right after the server request is issued, without waiting for its
            // answer, so they go out even if registration later fails.
            JsonHash productData = new JsonHash();
            productData.Set("json", purchaseData);
            productData.Set("signature", signature);

            JsonHash parameters = new JsonHash();
            parameters.Set("Store", "GooglePlay");
            parameters.Set("TransactionID", jsonData.GetString("orderId"));
            parameters.Set("Payload", productData.ToString());
			
            // Store prices are in micros: 990000 becomes 0.99.
            GameOfWhales.Instance.InAppPurchased(purchase.productId, selectedSKU.priceAmountMicros / 1000000f, selectedSKU.priceCurrencyCode, jsonData.GetString("orderId"),  parameters.ToString());
            Kochava.Tracker.SendEvent(new Kochava.Event(Kochava.EventType.Purchase) {price = selectedSKU.priceAmountMicros / 1000000d, currency = selectedSKU.priceCurrencyCode, name = purchase.productId });


        }

        public void RegisterSubscription(string purchaseData, string signature, System.Action<bool> onComplete, System.Action<string> onFail)
        {
            Debug.LogError("REGISTER SUBSCRIPTION data: " + purchaseData +", signature: " + signature);
			
            // Unlike RegisterPurchase, no product list is needed, and the server receives the
            // purchaseToken read from the purchase JSON.
            JsonHash jsonData = JsonHash.FromString(purchaseData);
            var purchase = new GooglePurchaseForValidate { receipt = purchaseData, signature = signature };
			
            jsonData.TryGet<string>("productId", out purchase.productId, null);
            if (!purchase.isValid) {
                Debug.LogError("Error registring purchase. Purchase data is not valid");
                onFail("Purchase data is not valid");
                return;
            }

            GameServer.RegisterSubscription(
                purchase.productId,
                jsonData.GetString("purchaseToken"),
                verified =>
                {
                    Debug.Log("Product " + purchase.productId + " successfully registered on server. Verified: " + verified);
                    // The server's verified flag directly sets whether the subscription is active.
                    Subscription.isActive = verified;
                    onComplete(verified);
                },
                () =>
                {
                    Debug.LogError("Error registring subscription. Product " + purchase.productId + " was NOT registered on server.");
                    onFail("Product was not registered on server");
                }
            );
        }

        void Buy(InappItem item, string developerPayload, System.Action<bool> onComplete, System.Action<string> onFailed, System.Action<string>onCancelled)
        {
            // Each outcome callback is extended to report false, so progress ends on completion,
            // failure or cancellation. The original callback runs first.
            purchaseInProgress?.Invoke(true);
            onComplete += verified => purchaseInProgress?.Invoke(false);
            onFailed += error => purchaseInProgress?.Invoke(false);
            onCancelled += error => purchaseInProgress?.Invoke(false);
            this._onPurchaseFailedEvent = (string error, int data) =>
            {
                // An error whose text contains "-1005" is treated as a cancellation, and any other
                // error goes to onFailed.
                if (error != null && error.Contains("-1005")) {
                    Debug.LogError("GOOGLE PURCHASE CANCELLED: " + item.name);
                    onCancelled(error);
                } else {
                    Debug.LogError("GOOGLE PURCHASE ERRROR: " + item.name);
                    Debug.LogError("GOOGLE PURCHASE FAILED: " + error);
                    onFailed(error);
                }
            };
			
            if (item.isSubscription) {
                // Only one purchase's handlers are held at a time, so a second Buy before the
                // first finishes redirects the first purchase's results.
                this._onPurchaseCompleteAwaitingVerificationEvent = (string data, string signature) =>
                {
                    Debug.LogError("WAIT FOR VERIFICATION: " +item.name);
                    RegisterSubscription(data, signature, onComplete, onFailed);
                };
            } else {
                this._onPurchaseCompleteAwaitingVerificationEvent = (string data, string signature) =>
                {
                    Debug.LogError("WAIT FOR VERIFICATION: " +item.name);
                    RegisterPurchase(data, signature, onComplete, onFailed, item.nonConsumable);
                };
            }
			
            // The developer payload is passed to the store and read back on the purchase, where
            // "subs" marks a subscription.
            GoogleIAB.purchaseProduct(item.purchaseName, developerPayload);
        }

        public void Buy(InappItem item, System.Action<bool> onComplete, System.Action<string> onFailed, System.Action<string> onCancelled) {
            if (item.isSubscription) {
                // The "subs" payload is what the succeeded and inventory handlers test to
                // recognise subscriptions.
                Buy(item, "subs", onComplete, onFailed, onCancelled);
            } else {
                Buy(item, string.Empty, onComplete, onFailed, onCancelled);
            }
        }

        public void RestorePurchases(System.Action onSuccess, System.Action<string> onFail)
        {
            Debug.Log("Trying to restore purchases...");

            // Auto verification is turned on for the restore query and switched back off by
            // whichever one-shot handler fires.
            GoogleIAB.setAutoVerifySignatures(true); //true - AUTO, false - MANUAL

            this._onQueryInventoryFailed = error =>
            {
                this._onQueryInventoryFailed = OnQueryInventoryFail;
                this._onQueryInventorySuccess = OnQueryInventorySuccess;
                GoogleIAB.setAutoVerifySignatures(false); //true - AUTO, false - MANUAL
                onFail(error);
            };

			// On success the defaults are reinstated before processing, and registerPurchase is
			// true, so owned remove_ads purchases are registered on the server.
			this._onQueryInventorySuccess = (googlePurchases, googleSKUs) =>
            {
                this._onQueryInventoryFailed = OnQueryInventoryFail;
                this._onQueryInventorySuccess = OnQueryInventorySuccess;
                GoogleIAB.setAutoVerifySignatures(false); //true - AUTO, false - MANUAL
                OnQueryInventorySuccess(googlePurchases, googleSKUs, true);
                onSuccess();
            };

            // During a restore, purchase results are not routed to any caller, and a purchase
            // awaiting verification is registered as non-consumable with empty callbacks.
            this._onPurchaseFailedEvent = null;
            this._onPurchaseSucceededEvent = null;
            this._onPurchaseCompleteAwaitingVerificationEvent = (data, signature) =>
            {
                RegisterPurchase(data, signature, verified => { }, error => { }, true);
            };

            // Restore queries by purchaseName, while QueryInventory uses asset names.
            GoogleIAB.queryInventory(Assets.GetItems<InappItem>().Select(item => item.purchaseName).ToArray());
        }

        #region implemented abstract members of IBilling

        public bool IsInventoryQueryOk ()
        {
            return this._isInventoryQueryOk;
        }

        public class GooglePurchaseForValidate { 
            public string productId;
            public string receipt;
            public string signature;

            /// <summary>
            /// Requires a non-empty receipt and signature. productId is not checked.
            /// </summary>
            public bool isValid
            {
                get {
                    return !(string.IsNullOrEmpty(receipt) || string.IsNullOrEmpty(signature));
                }
            }
        }
        #endregion
    }
}
