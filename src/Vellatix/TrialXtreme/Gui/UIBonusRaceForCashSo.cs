/*
 * Shows the bonus race-for-cash offer with its countdown and text, and G_Select shows the packages
 * frame with no argument.
 */
using UnityEngine;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIBonusRaceForCashSo : UISpecialOffer
    {
        [SerializeField]
        private UILabel _offerTitle;
        [SerializeField]
        private UILabel _offerText;
        [SerializeField]
        private UIFrameInfo _packages;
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
            // The text receives newPrice minus 100, so a newPrice of 150 shows 50.
            _offerText.text = LanguageUtils.Localize("specialOfferRaceForCashBonusText", (_specialOffer.newPrice - 100));
        }

        void G_Select()
        {
            _packages.Show(null);
        }
    }
}
