/*
 * Shows the free bike upgrade offer. UpdateItem starts the countdown on the offers frame's game
 * object and sets a fixed localized text. G_Select shows the bike upgrade frame with no argument.
 */
using UnityEngine;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{

    public class UIFreeBikeUpgradeSo : UISpecialOffer
    {
        [SerializeField]
        private UILabel _offerTitle;
        [SerializeField]
        private UILabel _offerText;
        [SerializeField]
        private UIFrameInfo _bikeUpgrage;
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
            // The key takes no arguments, so the text does not change with the offer's price or
            // time.
            _offerText.text = LanguageUtils.Localize("specialOfferFreeBikeUpgradeText");
        }        

        void G_Select()
        {
            _bikeUpgrage.Show(null);
        }
    }

}
