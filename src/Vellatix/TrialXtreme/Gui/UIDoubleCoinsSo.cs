/*
 * Shows the double coins offer with its countdown and two texts derived from newPrice, and
 * G_Select opens the coins shop.
 */
using Vellatix.Gui;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIDoubleCoinsSo : UISpecialOffer
    {
        [SerializeField]
        private UILabel _offerTitle;
        [SerializeField]
        private UILabel _offerText;
        [SerializeField]
        private UILabel _x2Label;
        [SerializeField]
        private UISoTimer _timer;
        [SerializeField]
        private UIFrameInfo _coinsShop;

        private SpecialOffer _specialOffer;


        public override void UpdateItem(UISpecialOffers specialOffersFrame)
        {
            _specialOffer = (SpecialOffer)item;
            _timer.InitTimer(specialOffersFrame.gameObject, _specialOffer);

            InitFields();
        }

        void InitFields()
        {
            // Both labels come from newPrice: a value of 200 gives 100 in the text and 2 on the
            // multiplier label, since 200 * 0.01 is 2.
            _offerText.text = LanguageUtils.Localize("specialOfferDoubleCoinsText", (_specialOffer.newPrice - 100));
            _x2Label.text = (_specialOffer.newPrice * 0.01).ToString();
        }


        void G_Select()
        {
            _coinsShop.Show(null);
        }
    }

}
