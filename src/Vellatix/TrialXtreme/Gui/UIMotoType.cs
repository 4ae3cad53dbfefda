/*
 * List entry for a MotoInfo bike. UpdateItem shows its icon and "title" string, shows the price
 * label unless the bike is bought, and tints the entry through SelectedChanged, which also toggles
 * every selection object. A click selects the entry while the component is enabled, after locking
 * the dressed icon. info is set only by UpdateItem, so UpdateItem must run before SelectedChanged.
 */
using UnityEngine;
using System.Collections.Generic;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{
    [UIListItemType(typeof(MotoInfo))]
    public class UIMotoType : UIListItem
    {
        [SerializeField]
        private UITexture _icon;

        [SerializeField]
        private List<UISprite> _backgrounds;

        [SerializeField]
        private List<GameObject> _selections;

        [SerializeField]
        private UILabel _price;

        [SerializeField]
        private GameObject _coinsIcon;

        [SerializeField]
        private GameObject _dressedIcon;

        [SerializeField]
        private GameObject _lockIcon;

        [SerializeField]
        private UILabel _title;

        [SerializeField]
        private GameObject _oldPriceGroup;

        [SerializeField]
        private UILabel _oldPrice;

        public Color backgroundNormal = new Color(111f / 255f, 111f / 255f, 111f / 255f);

        public Color backgroundSelected = new Color(100f / 255f, 205f / 255f, 255f / 255f);

        public Color backgroundBought = new Color(0f, 0f, 0f);

        MotoInfo info;

        /// <summary>
        /// While set, setDressedIcon leaves _dressedIcon alone.
        /// </summary>
        bool dressedIconLocked;

        SpecialOffer _so;

        /// <summary>
        /// The cast throws if item is not a MotoInfo.
        /// </summary>
        private void UpdateItem()
        {
            info = (MotoInfo)item;

            _icon.material = ComponentUtils.Clone(_icon.material);
            _icon.material.mainTexture = AssetUtils.GetIcon(info);

            _price.gameObject.SetActive(true);
            _coinsIcon.SetActive(false);
            _dressedIcon.SetActive(false);
            dressedIconLocked = false;

            if (info.isBought)
            {
                _price.gameObject.SetActive(false);
                _coinsIcon.SetActive(false);
                _oldPriceGroup.SetActive(false);
            }

            // Runs after the icon and lock reset, so a selected bought bike shows its dressed icon
            // again.
            SelectedChanged();

            _title.text = info.GetString("title");
        }

        void OnClick()
        {
            // Locking first means any selection change that follows leaves the dressed icon as it
            // is.
            dressedIconLocked = true;
            if (enabled)
            {
                selected = true;
            }
        }

        /// <summary>
        /// Backgrounds take the selected, then bought, then normal colour, and every _selections
        /// object simply mirrors the selected flag.
        /// </summary>
        public void SelectedChanged()
        {
            bool isSelected = selected;
            setDressedIcon(info.isBought && isSelected);

            foreach (UISprite background in _backgrounds)
            {
                if (isSelected)
                {
                    background.color = backgroundSelected;
                }
                else if (info.isBought)
                {
                    background.color = backgroundBought;
                }
                else
                {
                    background.color = backgroundNormal;
                }
            }
            
            foreach (GameObject selection in _selections)
            {
                selection.SetActive(isSelected);
            }
        }

        /// <summary>
        /// A shown icon locks itself on until UpdateItem clears dressedIconLocked.
        /// </summary>
        private void setDressedIcon(bool isActive)
        {
            if (!dressedIconLocked)
            {
                _dressedIcon.SetActive(isActive);
                dressedIconLocked = isActive;
            }
        }
    }
}
