/*
 * Fills a special-offer card for a package and opens the package shop on that package when the
 * card is chosen. UpdateItem casts the item to GOW_SpecialOffer, starts the timer against the
 * offers frame, and looks up the Package named by the offer's product.
 */
using Vellatix.Gui;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIPackageGowSo : UISpecialOffer
    {
        [SerializeField]
        private UITexture _standartPackageIcon;

        [SerializeField]
        private UILabel _oldPrice;
        [SerializeField]
        private UILabel _newPrice;
        [SerializeField]
        private UILabel _offerTitle;

        [SerializeField]
        private GameObject _packageOfferGameObject;

        [SerializeField]
        private UIFrameInfo _packageShop;

        [SerializeField]
        private UISoTimer _timer;

        private Package _package;
        private GOW_SpecialOffer _specialOffer;

        public override void UpdateItem(UISpecialOffers specialOffersFrame)
        {
            _specialOffer = (GOW_SpecialOffer)item;

            _timer.InitTimer(specialOffersFrame.gameObject, _specialOffer);
            InitFields(Assets.GetItem<Package>(_specialOffer.product), _specialOffer);
        }

        private void InitFields(Package package, GOW_SpecialOffer specialOffer)
        {
            _package = package;
            _offerTitle.text = package.GetString("title");

            _packageOfferGameObject.SetActive(true);
            _standartPackageIcon.SetTexture(AssetUtils.GetIcon(package));

            _oldPrice.text = StringUtils.FormatPrice(package.priceCoins);
            // The old price shows the full priceCoins, and the offer price multiplies it by
            // priceFactor. For example, 2000 coins at 0.5 shows 1000.
            _newPrice.text = StringUtils.FormatPrice(package.priceCoins * specialOffer.priceFactor);
        }

        void G_Select()
        {
            // The package stored by InitFields is passed, so the shop opens on it.
            _packageShop.Show(_package);
        }
    }
}
