/*
 * Fills a special-offer card for a bike and opens the bike shop when the card is chosen.
 * UpdateItem casts the item to GOW_SpecialOffer, starts the countdown timer against the offers
 * frame, and looks up the MotoInfo named by the offer's product.
 */
using Vellatix.Gui;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIBikeGowSo : UISpecialOffer
    {
        [SerializeField]
        private UILabel _oldPrice;
        [SerializeField]
        private UILabel _newPrice;
        [SerializeField]
        private UILabel _offerTitle;
        [SerializeField]
        private UITexture _bikeIcon;

        [SerializeField]
        private UIFrameInfo _bikeShop;
        [SerializeField]
        private UISoTimer _timer;

        private MotoInfo motoInfo;
        private GOW_SpecialOffer _specialOffer;

        public override void UpdateItem(UISpecialOffers specialOffersFrame)
        {
            _specialOffer = (GOW_SpecialOffer)item;

            _timer.InitTimer(specialOffersFrame.gameObject, _specialOffer);
            InitFields(Assets.GetItem<MotoInfo>(_specialOffer.product), _specialOffer);
        }

        private void InitFields(MotoInfo item, GOW_SpecialOffer specialOffer)
        {
            motoInfo = item;
            _oldPrice.text = StringUtils.FormatPrice(item.priceCoins);
            // The sale price is the list price times priceFactor. For example, 1000 coins with a
            // factor of 0.7 shows 700.
            _newPrice.text = StringUtils.FormatPrice(item.priceCoins * specialOffer.priceFactor);

            _offerTitle.text = LanguageUtils.Localize("specialOfferBikeSale");

            _bikeIcon.SetTexture(AssetUtils.GetIcon(item));
        }

        void G_Select()
        {
            // The bike is selected in both the customizer and the upgrade view before the shop
            // frame is shown, and the current frame is passed to Show.
            MotoCustomizer.instance.SelectBike(motoInfo);
            
            MotoUpgradeFake.instance.SelectBike(motoInfo);
            _bikeShop.Show(UI.instance.currentFrameInfo);
        }
    }
}
