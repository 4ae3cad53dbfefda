/*
 * List row for one InappItem, which it reads from the base list item. UpdateItem fills in the coin
 * title, price, icon and stamps. When a live special offer exists and inventory has been queried,
 * the row shows either doubled coins with a badge, or a sale percentage with the sale product's
 * store price. In both offer cases it also starts a countdown that redraws the row when the offer
 * ends. Purchases route to the sale item when one was resolved, and a successful purchase of this
 * row marks its offer bought once.
 */
using System.Collections.Generic;
using UnityEngine;
using Vellatix.Gui;
using System.Collections;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIInappItem : UIListItem
    {
        #region Inspector
        [SerializeField]
        private UILabel _title;

        [SerializeField]
        private UITexture _icon;

        [SerializeField]
        private GameObject _salePercentObject;

        [SerializeField]
        private GameObject _soBadgeObject;

        [SerializeField]
        private UILabel _salePercent;

        [SerializeField]
        private UILabel _saleTimer1;

        [SerializeField]
        private UILabel _saleTimer2;

        [SerializeField]
        private UILabel _currency;

        [SerializeField]
        private UILabel _localPrice;

        [SerializeField]
        private GameObject _removeAdsStamp;

        [SerializeField]
        private GameObject _bestSellerStamp;

        [SerializeField]
        private List<InappItem> _bestSellers;
        #endregion

        private SpecialOffer _so;

        private InappItem _soIap;
        private InappItem _inapp;

        #region MonoBehaviour messages
        private void OnEnable()
        {
            Messenger.AddListener<InappItem>(Billing.EventType.Success, OnInappSuccess);
        }

        private void OnDisable()
        {
            Messenger.RemoveListener<InappItem>(Billing.EventType.Success, OnInappSuccess);
        }
        #endregion

        void UpdateItem() {
            _removeAdsStamp.SetActive(false);

            // The base item is cast to InappItem and cached, because Buy and OnInappSuccess
            // compare against it.
            _inapp = (InappItem)item;
            _so = Shop.GetSpecialOffer(_inapp);            
            _title.text = StringUtils.FormatPrice(_inapp.coins);
            _salePercentObject.SetActive(false);
            _soBadgeObject.SetActive(false);
            _currency.text = _inapp.currencyCode;
            _localPrice.text = _inapp.localPrice;
            
            if(_so != null && Billing.isInventoryQueryOk && _so.isLive) {                
                if(_so.type == SoType.DoubleCoins) {
                    // newPrice acts as a percentage of coins here: 1000 coins with newPrice 200
                    // shows 2000.
                    _title.text = StringUtils.FormatPrice(_inapp.coins * _so.newPrice * 0.01f);
                    _soBadgeObject.SetActive(true);
                }else{
                    _salePercentObject.SetActive(true);
                    // For SaleAll, newPrice is already the percentage. Otherwise it is the new
                    // price, so a price of 10 with newPrice 7 gives (1 - 0.7) * 100 = 30.
                    _salePercent.text = Mathf.RoundToInt(_so.type == SoType.SaleAll ? _so.newPrice : (1f - _so.newPrice / _inapp.price) * 100f).ToString();
                    _soIap = _inapp.GetSaleIap(_so.newPrice);
                    // The store product is looked up by the offer's newItem when set, otherwise by
                    // the sale item's name, and its currency and price replace the defaults.
                    var product = Billing.GetProduct(!string.IsNullOrEmpty(_so.newItem) ? _so.newItem : _soIap.name);
                    _currency.text = product.currency;
                    _localPrice.text = product.price;
                }

                StartCoroutine(UpdateSeconds());
            }

            UIUtils.SetTexture(_icon, AssetUtils.GetIcon(_inapp));

            UpdateRemoveAdsStamp();
            
            _bestSellerStamp.SetActive(_bestSellers.Contains(_inapp));
        }

        private void UpdateRemoveAdsStamp()
        {
            _removeAdsStamp.SetActive(false);
        }

        void Buy() {
            // Uses the sale item resolved in the sale branch when present, otherwise the row's own
            // item.
            this.GetParentComponent<UIInapp>().Buy(_soIap != null ? _soIap : (InappItem)item);
        }

        IEnumerator UpdateSeconds() {
            // Refreshes both timer labels every 0.1 s while the offer stays live; once it ends,
            // UpdateItem redraws the row without the offer.
            while(_so != null && _so.isLive) {
                _saleTimer1.text = StringUtils.HoursToString(_so.secondsRemain);
                _saleTimer2.text = StringUtils.HoursToString(_so.secondsRemain);
                yield return new WaitForSeconds(0.1f);
            }

            UpdateItem();
        }

        private void OnInappSuccess(InappItem item)
        {
            // Unity's overloaded check makes a destroyed row ignore the event.
            if(!this)
                return;

            if(item == _inapp || item == _soIap) {
                // The isBought guard means the offer stats are reported and the row redrawn only
                // once per offer.
                if(_so != null && !_so.isBought) {
                    _so.isBought = true;
                    GameServer.UpdateSpecialOfferStats();
                    UpdateItem();
                }
            }

            _removeAdsStamp.SetActive(false);
        }
    }
}
