/*
 * Shows the free customization offer. UpdateItem starts the countdown for the stored offer and
 * sets a fixed localized text. G_Select shows the customization shop frame with no argument.
 */
using UnityEngine;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{

    public class UIFreeCustomizationSo : UISpecialOffer
    {
        [SerializeField]
        private UILabel _offerTitle;
        [SerializeField]
        private UILabel _offerText;
        [SerializeField]
        private UIFrameInfo _customizationShop;
        [SerializeField]
        private UISoTimer _timer;

        private SpecialOffer _specialOffer;


        public override void UpdateItem(UISpecialOffers specialOffersFrame)
        {
            _specialOffer = (SpecialOffer)item;
            _timer.InitTimer(specialOffersFrame.gameObject, _specialOffer);

            InitFields();
        }

        void InitFields()
        {
            // Unlike the bonus offers, nothing from the offer's price or remaining time goes into
            // this text.
            _offerText.text = LanguageUtils.Localize("specialOfferFreeCustomizationText");
        }

        void G_Select()
        {
            _customizationShop.Show(null);
        }

    }

}
