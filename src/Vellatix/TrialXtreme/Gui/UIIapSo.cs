/*
 * Fills a coin-purchase special offer card from the offer's first item. It shows store prices for
 * the old and new products, starts the countdown, and opens the coins shop when selected.
 */
using System.Linq;
using UnityEngine;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIIapSo : UISpecialOffer
    {
        [SerializeField]
        private UITexture _coinsItemIcon;

        [SerializeField]
        private UILabel _coinsCount;

        [SerializeField]
        private UILabel _oldPrice;

        [SerializeField]
        private UILabel _newPrice;

        [SerializeField]
        private UILabel _offerTitle;

        [SerializeField]
        private UIFrameInfo _coinsShop;

        [SerializeField]
        private UISoTimer _timer;

        private Asset _specialOfferItem;

        private SpecialOffer _specialOffer;

        public override void UpdateItem (UISpecialOffers specialOffersFrame)
        {
            // Throws if item holds something other than a SpecialOffer.
            _specialOffer = (SpecialOffer)item;

            // Init timer
            _timer.InitTimer(specialOffersFrame.gameObject, _specialOffer);

            if (_specialOffer == null || _specialOffer.items == null || _specialOffer.items.Length <= 0)
                return;

            var itemsAssets = _specialOffer.itemsAssets;

            _specialOfferItem = itemsAssets.FirstOrDefault();

            if (_specialOfferItem != null)
                InitFields(_specialOfferItem as InappItem, _specialOffer);
        }

        private void InitFields(InappItem item, SpecialOffer specialOffer)
        {
            var itemProduct = Billing.GetProduct(item.name);
            var newItemProduct = Billing.GetProduct(specialOffer.newItem);

            // Currency comes before price, so a product with currency "USD" and price "0.99" shows
            // "USD 0.99".
            _oldPrice.text = string.Format("{0} {1}", itemProduct.currency, itemProduct.price);
            // The new price comes from the product named by the offer's newItem, not from the item
            // itself.
            _newPrice.text = string.Format("{0} {1}", newItemProduct.currency, newItemProduct.price);
            _offerTitle.text = "specialOfferCoinsSale".Localize();
            _coinsCount.text = StringUtils.FormatPrice(item.coins);
            UIUtils.SetTexture(_coinsItemIcon, AssetUtils.GetIcon(item));
        }

        private void G_Select ()
        {
            _coinsShop.Show();
        }
    }
}
