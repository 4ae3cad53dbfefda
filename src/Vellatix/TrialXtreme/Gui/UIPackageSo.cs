/*
 * Fills a package special offer card. It shows the main package and an optional bonus package
 * found among the reward items, sets the offer price, and compares it with the packages' summed
 * coin prices. Selecting the card opens the package shop on the first item.
 */
using System.Linq;
using UnityEngine;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIPackageSo : UISpecialOffer
    {
        [SerializeField]
        private GameObject _bonusPackage;

        [SerializeField]
        private UITexture _standartPackageIcon;

        [SerializeField]
        private UITexture _bonusPackageIcon;

        [SerializeField]
        private UILabel _bonusPackageLabel;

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

        private Asset _specialOfferItem;

        private SpecialOffer _specialOffer;

        public override void UpdateItem (UISpecialOffers specialOffersFrame)
        {
            // Throws if item holds something other than a SpecialOffer.
            _specialOffer = (SpecialOffer)item;

            // Init timer
            _timer.InitTimer(specialOffersFrame.gameObject, _specialOffer);

            if (_specialOffer == null || _specialOffer.items == null || _specialOffer.items.Length <= 0)
                return;

            var itemsAssets = _specialOffer.itemsAssets;

            _specialOfferItem = itemsAssets.FirstOrDefault();

            if (_specialOfferItem != null)
                InitFields(_specialOfferItem as Package, _specialOffer);
        }

        private void InitFields (Package package, SpecialOffer specialOffer)
        {
            _newPrice.text = StringUtils.FormatPrice(specialOffer.newPrice);
            _offerTitle.text = package.GetString("title");
            // Поиск второго пакета
            Package packageToBonus = null;
            // Any package in the rewards other than the main one counts as the bonus. If there are
            // several, the last one wins.
            foreach (var rewardItem in specialOffer.rewardItems)
            {
                if (rewardItem != package && rewardItem as Package != null)
                    packageToBonus = rewardItem as Package;
            }
            _packageOfferGameObject.SetActive(true);
            UIUtils.SetTexture(_standartPackageIcon, AssetUtils.GetIcon(package));
            // Если есть второй пакет то задаётся бонус
            if (packageToBonus != null)
            {
                _bonusPackage.SetActive(true);
                _bonusPackageLabel.text = packageToBonus.GetString("title");
                UIUtils.SetTexture(_bonusPackageIcon, AssetUtils.GetIcon(packageToBonus));
                // The old price adds both coin prices, so 300 and 200 show 500 against the offer's
                // newPrice.
                _oldPrice.text = StringUtils.FormatPrice(package.priceCoins + packageToBonus.priceCoins);
            }
            else
            {
                _bonusPackage.SetActive(false);
                // With no bonus package, the old price is the main package's coin price alone.
                _oldPrice.text = StringUtils.FormatPrice(package.priceCoins);
            }
        }

        private void G_Select ()
        {
            _packageShop.Show(_specialOfferItem);
        }
    }
}
