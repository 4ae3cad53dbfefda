/*
 * List item view tied to ListCommand entries; it adds nothing to UIListItem.
 */
using UnityEngine;
using Vellatix.Gui;

[UIListItemType(typeof(ListCommand))]
public class UICommandView : UIListItem
{
}
