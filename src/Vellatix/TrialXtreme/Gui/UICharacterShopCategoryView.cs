/*
 * List entry for a CharacterShopCategory: UpdateItem shows its icon and its "title" string, and a
 * click selects the entry while the component is enabled.
 */
using UnityEngine;
using System.Collections.Generic;
using Vellatix.Gui;
namespace Vellatix.TrialXtreme.Gui
{
    [UIListItemType(typeof(CharacterShopCategory))]
    public class UICharacterShopCategoryView : UIListItem
    {
        [SerializeField]
        private UITexture _icon;
        [SerializeField]
        private UILabel    _title;
        [SerializeField]
        private List<UISprite> _backgrounds;

        CharacterShopCategory info;

        private void UpdateItem()
        {
            // The cast throws if the bound item is not a CharacterShopCategory.
            info = (CharacterShopCategory)item;
            _icon.material = ComponentUtils.Clone(_icon.material);
            _icon.material.mainTexture = AssetUtils.GetIcon(info); 
            _title.text = info.GetString("title");
        }

        void OnClick()
        {
            if (enabled)
            {
                selected = true;
            }
        }

        
    }
}
