/*
 * Fills a special-offer card for a coin purchase and opens the coin shop when the card is chosen.
 * UpdateItem casts the item to GOW_SpecialOffer, starts the timer against the offers frame, and
 * looks up the InappItem named by the offer's product.
 */
using Vellatix.Gui;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIIapGowSo : UISpecialOffer
    {
        [SerializeField]
        UITexture _coinsItemIcon;

        [SerializeField]
        private UILabel _priceLabel;

        [SerializeField]
        private UILabel _coinsCount;
        [SerializeField]
        private UILabel _newCoinsCount;
        [SerializeField]
        private UILabel _offerTitle;
        [SerializeField]
        private UILabel _percentageOfferLabel;

        [SerializeField]
        private UIFrameInfo _coinsShop;

        [SerializeField]
        private UISoTimer _timer;

        private GOW_SpecialOffer _specialOffer;

        public override void UpdateItem(UISpecialOffers specialOffersFrame)
        {
            _specialOffer = (GOW_SpecialOffer)item;

            _timer.InitTimer(specialOffersFrame.gameObject, _specialOffer);
            InitFields(Assets.GetItem<InappItem>(_specialOffer.product), _specialOffer);
        }

        private void InitFields(InappItem item, GOW_SpecialOffer specialOffer)
        {
            var product = Billing.GetProduct(item.name);
            // The price comes from the store product for the item's name, shown as the currency
            // followed by the amount.
            _priceLabel.text = string.Format("{0} {1}", product.currency, product.price);

            _offerTitle.text = LanguageUtils.Localize("specialOfferCoinsSale");
            _coinsCount.text = StringUtils.FormatPrice(item.coins);
            _newCoinsCount.text = StringUtils.FormatPrice(item.coins * specialOffer.countFactor);
            // The bonus percentage is countFactor as a percent minus 100, rounded. For example, a
            // factor of 1.5 shows 50, and 1000 coins become 1500 on the line above.
            _percentageOfferLabel.text = Mathf.RoundToInt((specialOffer.countFactor * 100) - 100).ToString();

            _coinsItemIcon.SetTexture(AssetUtils.GetIcon(item));
        }

        private void G_Select()
        {
            _coinsShop.Show(null);
        }
    }
}
