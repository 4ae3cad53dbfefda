/*
 * Shows a special offer for a single bike. UpdateItem reads the offer from the inherited item and
 * starts its countdown. It then fills the old price, new price, title and icon from the offer's
 * first asset. G_Select later reuses that stored asset to select the bike in both customizer
 * singletons before showing the bike shop frame, so it depends on UpdateItem having run first.
 */
using System.Collections.Generic;
using System.Linq;
using Vellatix.Gui;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{

    public class UIBikeSo : UISpecialOffer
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
        /// <summary>
        /// Set from the first asset each time the offer lists at least one item; when there are no
        /// items it keeps whatever it held before.
        /// </summary>
        private Asset _specialOfferItem;
        private SpecialOffer _specialOffer;


        public override void UpdateItem(UISpecialOffers specialOffersFrame)
        {
            _specialOffer = (SpecialOffer)item;
            IEnumerable<Asset> itemsAssets = _specialOffer.itemsAssets;
            _timer.InitTimer(specialOffersFrame.gameObject, _specialOffer);

            if (_specialOffer != null && _specialOffer.items != null && _specialOffer.items.Length > 0)
            {
                _specialOfferItem = itemsAssets.FirstOrDefault();

                if (_specialOfferItem != null)
                {
                    InitFields(_specialOfferItem as MotoInfo, _specialOffer);
                }
            }
        }

        void InitFields(MotoInfo item, SpecialOffer specialOffer)
        {
            _oldPrice.text = StringUtils.FormatPrice(item.priceCoins);
            _newPrice.text = StringUtils.FormatPrice(specialOffer.newPrice);
            _offerTitle.text = LanguageUtils.Localize("specialOfferBikeSale");

            UIUtils.SetTexture(_bikeIcon, AssetUtils.GetIcon(item));
        }

        void G_Select()
        {
            var customizer = MotoCustomizer.instance;
            var fakeUpgrade = MotoUpgradeFake.instance;
            var motoInfo = _specialOfferItem as MotoInfo;
            // Both singletons get the same bike, so the customizer and upgrade views share one
            // selection.
            customizer.SelectBike(motoInfo);
            fakeUpgrade.SelectBike(motoInfo);
            _bikeShop.Show(UI.instance.currentFrameInfo);
        }
    }

}
