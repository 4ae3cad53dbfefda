/*
 * Shows the free duel offer: UpdateItem casts the inherited item to a SpecialOffer, starts its
 * countdown on the offers frame's game object, and then sets the localized title.
 */
using Vellatix.Gui;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{

    public class UIFreeDuelSo : UISpecialOffer
    {
        [SerializeField]
        private UILabel _offerTitle;
        [SerializeField]
        private UIFrameInfo _knockouts;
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
            // Only the title is set here, whereas the bonus offers write into a separate text
            // label.
            _offerTitle.text = LanguageUtils.Localize("specialOfferFreeDuelTitle");
        }
    }

}
