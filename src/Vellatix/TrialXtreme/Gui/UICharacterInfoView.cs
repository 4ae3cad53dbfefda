/*
 * Shows a character's icon in a list and toggles a highlight background each time its selection
 * changes.
 */
using Vellatix.Gui;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    [UIListItemType(typeof(CharacterInfo))]
    public class UICharacterInfoView : UIListItem
    {
        [SerializeField]
        UITexture _icon;
        [SerializeField]
        UISprite _background;
        bool hilighted = false;
        void UpdateItem()
        {
            var info = (CharacterInfo)item; 
            // Cloning gives this view its own material, so setting the icon texture does not touch
            // other views sharing the original.
            _icon.material = _icon.material.Clone();
            _icon.material.mainTexture = AssetUtils.GetIcon(info);
        }
        public void SelectedChanged()
        {
            hilighted = !hilighted;
            _background.gameObject.SetActive(hilighted);
        }
    }
}
