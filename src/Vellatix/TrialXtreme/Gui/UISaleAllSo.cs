/*
 * Fills a store-wide sale offer card with a localized title carrying the offer value and starts
 * its countdown. Selecting the card opens the coins shop.
 */
using UnityEngine;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{
    public class UISaleAllSo : UISpecialOffer
    {
        [SerializeField]
        private UILabel _offerTitle;

        [SerializeField]
        private UIFrameInfo _bikeShop;

        [SerializeField]
        private UIFrameInfo _coinsShop;

        [SerializeField]
        private UIFrameInfo _packageShop;

        [SerializeField]
        private UISoTimer _timer;

        private SpecialOffer _specialOffer;

        public override void UpdateItem (UISpecialOffers specialOffersFrame)
        {
            _specialOffer = (SpecialOffer)item;

            // Init timer
            _timer.InitTimer(specialOffersFrame.gameObject, _specialOffer);

            InitFields();
        }

        private void InitFields ()
        {
            // newPrice is rounded before it goes into the title, so 29.6 becomes 30.
            _offerTitle.text = "specialOfferSaleAllTitle".Localize(Mathf.RoundToInt(_specialOffer.newPrice));
        }

        private void G_Select ()
        {
            _coinsShop.Show();
        }
    }
}
