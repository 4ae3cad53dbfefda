/*
 * When a list reports a change of selection, springs the selection marker onto the selected entry
 * among this object's children.
 */
using UnityEngine;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIListSelection : MonoBehaviour
    {
        public Transform selection;

        protected void SelectedItemChanged(UIList list)
        {
            foreach (UIListItem item in GetComponentsInChildren<UIListItem>())
            {
                if (item.selected)
                {
                    // The target is the item's position in the marker's parent space; if no item
                    // is selected, the marker is not moved.
                    SpringPanel.Begin(selection.gameObject, selection.parent.InverseTransformPoint(item.transform.position), 13f);
                }
            }
        }
    }
}
