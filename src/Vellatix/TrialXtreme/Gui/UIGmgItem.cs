/*
 * List entry for one game link. UpdateItem casts the list item to GameLinkInfo and fills the title
 * and icon, and a click opens the link's URL.
 */
using UnityEngine;
using Vellatix;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIGmgItem : UIListItem
    {
        [SerializeField]
        UITexture icon;
        [SerializeField]
        UILabel title;

        GameLinkInfo _link;
        
        public string linkTitle {
            get {
                return _link.GetString("title");
            }
        }
        
        void UpdateItem()
        {
            // The cast throws if the item is not a GameLinkInfo. linkTitle and OnClick depend on
            // _link being set here first.
            _link = (GameLinkInfo)item;
            title.text = linkTitle;
            UIUtils.SetTexture(icon, _link.GetIcon());
        }

        void OnClick() {
            Application.OpenURL(_link.url);
        }
    }
}
