/*
 * A chooser list entry whose motoPart casts the item to MotoPartInfo, and whose UpdateItem sets
 * the icon texture from that part.
 */
using Vellatix.Gui;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIMotoPartIcon : UIChooseListItem
    {
        [SerializeField] UITexture _icon;

        public MotoPartInfo motoPart
        {
            get
            {
                return (MotoPartInfo)item;
            }
        }

        public void UpdateItem()
        {
            _icon.mainTexture = AssetUtils.GetIcon(motoPart);
        }
    }
}
