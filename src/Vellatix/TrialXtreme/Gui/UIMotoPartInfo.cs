/*
 * Draws one MotoPartInfo as a shop list entry. UpdateItem chooses the price layout, applies any
 * Shop special offer to the coin price, hides prices for bought parts, tints the entry through
 * SelectedChanged and loads the icon through LazyInit. A click on a league-locked part opens a
 * notification; any other click selects the entry while the component is enabled. _part must be
 * set by UpdateItem, LazyInit or OnClick before SelectedChanged runs.
 */
using UnityEngine;
using System.Collections.Generic;
using Vellatix.Gui;
namespace Vellatix.TrialXtreme.Gui
{
    [UIListItemType(typeof(MotoPartInfo))]
    public class UIMotoPartInfo : UIListItem
    {
        [SerializeField]
        private UITexture _icon;
        [SerializeField]
        private List<UISprite> _backgrounds;

        [SerializeField]
        private GameObject _coinsIcon;

        [SerializeField]
        private GameObject _dressedIcon;

        [SerializeField]
        private UILabel _priceCoinsSingleLabel;

        [SerializeField]
        private UILabel _priceCoinsDuoLabel;

        [SerializeField]
        private UILabel _priceFameLabel;

        [SerializeField]
        private GameObject _duoPriceGameObject;

        [SerializeField]
        private GameObject _singlePriceGameObject;

        [SerializeField]
        private GameObject _lockIcon;

        [SerializeField]
        private GameObject _oldPriceGroup;

        [SerializeField]
        private UILabel _oldPrice;

        [SerializeField]
        private UISprite _shadow;

        [SerializeField]
        private UISoTimer _soTimer;

        [SerializeField]
        private GameObject _soGameObject;
        [SerializeField]
        private UISprite _legueSprite;

        [SerializeField]
        private Asset _contextNotificationLeague;

        [SerializeField]
        private UIFrameInfo _knockoutsFrame;

        [SerializeField]
        private GameObject _halloweenMark;

        [SerializeField]
        private GameObject _christmasMark;

        [SerializeField]
        private GameObject _valentineMark;

        [SerializeField]
        private GameObject _patrickMark;

        [SerializeField]
        private GameObject _rusMark;

        [SerializeField]
        private Asset _contextNotificationChristmas;

        /// <summary>
        /// Selected entries are light blue and normal ones grey; black marks bought entries and is
        /// also the shadow of parts not yet bought.
        /// </summary>
        public Color backgroundNormal = new Color(111f / 255f, 111f / 255f, 111f / 255f);

        public Color backgroundSelected = new Color(100f / 255f, 205f / 255f, 255f / 255f);

        public Color backgroundBought = new Color(0f, 0f, 0f);

        /// <summary>
        /// Part being drawn, cast from the bound item.
        /// </summary>
        private MotoPartInfo _part;

        /// <summary>
        /// Guards _dressedIcon against changes once a click or a shown icon has set it.
        /// </summary>
        private bool _dressedIconLocked;
        /// <summary>
        /// The cast throws if item is not a MotoPartInfo.
        /// </summary>
        private void UpdateItem()
        {
            _part = (MotoPartInfo)item;

            // A fame price above zero brings in the duo layout with coins and fame; a fame price
            // of zero keeps only the single coin label.
            if (_part.priceFame > 0)
            {
                _duoPriceGameObject.SetActive(true);
                _singlePriceGameObject.SetActive(false);
            }
            else
            {
                _duoPriceGameObject.SetActive(false);
                _singlePriceGameObject.SetActive(true);
            }

            // Clears the icons, the lock and the sale badge before deciding what this part needs.
            _coinsIcon.SetActive(false);
            _dressedIcon.SetActive(false);
            _dressedIconLocked = false;
            _soGameObject.SetActive(false);

            // Null when the part has no special offer.
            SpecialOffer so = Shop.GetSpecialOffer(_part);

            // The price labels are written only for parts with a coin price.
            if (_part.priceCoins > 0)
            {
                int oldPrice = _part.priceCoins;
                // Without an offer the price falls back to the list price, so the old price group
                // stays hidden; with a SaleAll of 25 on 1000 coins it becomes 750 and the group
                // shows 1000.
                int price = so != null ? GetSpecialOfferPrice(so) : _part.priceCoins;

                _priceCoinsDuoLabel.text = StringUtils.FormatPrice(price);
                _priceCoinsSingleLabel.text = StringUtils.FormatPrice(price);
                _priceFameLabel.text = StringUtils.FormatPrice(_part.priceFame);
                _oldPrice.text = StringUtils.FormatPrice(oldPrice);

                _oldPriceGroup.SetActive(oldPrice != price);
                _coinsIcon.SetActive(true);

                // A sale on a part already bought shows neither the badge nor the timer.
                bool soActive = (so != null && !_part.isBought);
                _soGameObject.SetActive(soActive);

                if (soActive)
                {
                    // The timer refreshes the frame that holds this entry.
                    _soTimer.InitTimer(GetComponentInParent<UIFrame>().gameObject, so);
                }
            }

            // Bought parts lose every price group, whatever the offer.
            if (_part.isBought)
            {
                _duoPriceGameObject.SetActive(false);
                _singlePriceGameObject.SetActive(false);
                _oldPriceGroup.SetActive(false);
            }

            // Must follow the reset of the icon and lock, so a bought, selected part shows its
            // dressed icon again.
            SelectedChanged();

            // Also loads the icon, so one UpdateItem draws the entry completely.
            LazyInit();

            _lockIcon.SetActive(_part.isLockedByLeague());

            // The league sprite is set whether or not the part is locked.
            _legueSprite.spriteName = _part.league.GetSpriteName();

            // The first matching seasonal type decides which single mark is switched on.
            if (_part is HalloweenMotoPartInfo)
            {
                _halloweenMark.SetActive(true);
            }
            else if (_part is ChristmasMotoPartInfo)
            {
                _christmasMark.SetActive(true);
            }
            else if (_part is ValentineMotoPartInfo)
            {
                _valentineMark.SetActive(true);
            }
            else if (_part is PatrickMotoPartInfo)
            {
                _patrickMark.SetActive(true);
            }
            else if (_part is RusMotoPartInfo)
            {
                _rusMark.SetActive(true);
            }
        }

        /// <summary>
        /// SaleAll takes newPrice as a percentage off and floors the result, so 25 on 1000 coins
        /// gives 750; any other type uses newPrice as the price, rounded to the nearest int.
        /// </summary>
        private int GetSpecialOfferPrice(SpecialOffer so)
        {
            if (so.type == SoType.SaleAll)
            {
                return Mathf.FloorToInt((100 - so.newPrice) * 0.01f * _part.priceCoins);
            }
            else
            {
                return Mathf.RoundToInt(so.newPrice);
            }
        }

        #region UIListItem
        /// <summary>
        /// Sets _part and the icon from the bound item; UpdateItem also calls it at its end.
        /// </summary>
        public override void LazyInit()
        {
            _part = (MotoPartInfo)item;
            _icon.mainTexture = AssetUtils.GetIcon(_part);
        }

        #endregion

        /// <summary>
        /// Casts item afresh, so it does not depend on an earlier UpdateItem.
        /// </summary>
        private void OnClick()
        {
            MotoPartInfo part = (MotoPartInfo)item;
            if (part.isLockedByLeague())
            {
                // Accepting the notification opens the knockouts frame; a locked part is never
                // selected by a click.
                UI.instance.ShowCustomNotification(delegate(bool ok)
                    {
                        if (ok)
                        {
                            _knockoutsFrame.Show();
                        }
                    }
                , _contextNotificationLeague, false, part.league);
                return;
            }

            _part = part;
            // Setting the lock first keeps the dressed icon unchanged through the selection change
            // that may follow.
            _dressedIconLocked = true;
            // Only the component's enabled flag gates selection here.
            if (enabled)
            {
                selected = true;
            }
        }
        /// <summary>
        /// Checks each background in order: the selected colour comes first, then bought, then
        /// normal.
        /// </summary>
        public void SelectedChanged()
        {
            bool isSelected = selected;
            // Only a part that is both bought and selected can switch the dressed icon on.
            setDressedIcon(_part.isBought && isSelected);

            foreach (UISprite background in _backgrounds)
            {
                if (isSelected)
                {
                    background.color = backgroundSelected;
                }
                else if (_part.isBought)
                {
                    background.color = backgroundBought;
                }
                else
                {
                    background.color = backgroundNormal;
                }
            }
            // The shadow is the reverse of the background scheme: grey when bought and black
            // otherwise.
            _shadow.color = _part.isBought ? backgroundNormal : backgroundBought;
        }

        /// <summary>
        /// Once the icon is shown, the lock stays set until UpdateItem clears it; passing false
        /// changes nothing but keeps the lock open.
        /// </summary>
        private void setDressedIcon(bool isActive)
        {
            if (!_dressedIconLocked)
            {
                _dressedIcon.SetActive(isActive);
                _dressedIconLocked = isActive;
            }
        }
    }
}
