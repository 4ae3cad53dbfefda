/*
 * Lists a free-bike special offer. UpdateItem binds the offer and its countdown timer and sets a
 * localized title. When the player selects the offer, the first bike not yet owned is preselected
 * in both bike customizers before the bike shop opens.
 */
using Vellatix.Gui;
using Vellatix.TrialXtreme.Gui;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui {
    /// <summary>
    /// Shows free bike reward in special offers list.
    /// </summary>
    public class UIFreeBikeSo : UISpecialOffer {
        [SerializeField] private UILabel _offerTitle;
        [SerializeField] private UIFrameInfo _bikeShop;
        [SerializeField] private UISoTimer _timer;

        private SpecialOffer _specialOffer;

        /// <summary>
        /// Casts the bound item to SpecialOffer, so the item must be one. The timer is tied to the
        /// offers frame's GameObject before the title is filled in.
        /// </summary>
        public override void UpdateItem(UISpecialOffers specialOffersFrame) {
            _specialOffer = (SpecialOffer) item;
            _timer.InitTimer(specialOffersFrame.gameObject, _specialOffer);
            InitFields();
        }

        private void InitFields()
        {
            _offerTitle.text = LanguageUtils.Localize("specialOfferFreeBikeTitle");
        }

        // called by UI
        private void G_Select() {
            MotoCustomizer customizer = MotoCustomizer.instance;
            MotoUpgradeFake upgradeFake = MotoUpgradeFake.instance;
            var motos = Assets.GetItems<MotoInfo>();
            // Takes the first MotoInfo whose isBought is false, in the order Assets.GetItems
            // returns them.
            MotoInfo firstMoto = ClrUnityUtils.FirstOrDefault(ClrUnityUtils.Where(motos, (MotoInfo moto) => !moto.isBought));
            // The same bike goes to the customizer and to the upgrade preview, so both show the
            // same selection when the shop opens.
            customizer.SelectBike(firstMoto);
            upgradeFake.SelectBike(firstMoto);
            // Opens the bike shop with the current frame passed along, after both selections are
            // already set.
            _bikeShop.Show(UI.instance.currentFrameInfo);
        }
    }
}
