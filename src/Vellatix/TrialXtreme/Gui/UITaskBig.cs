/*
 * Task entry variant with a serialized coins icon field; its UpdateItem simply defers to UITask's.
 */
using UnityEngine;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{
    [UIListItemType(typeof(Task))]
    public class UITaskBig : UITask
    {
        
        [SerializeField]
        private GameObject _coinsIcon;
        
        #region UIListItem
        public override void UpdateItem()
        {
            base.UpdateItem();
        }
        #endregion
    }
}
