/*
 * Extension methods sort UIList.Pivot values by axis: each test matches three named pivots, and
 * Center, Top, Bottom, Left and Right each fall into the center group of one axis. UIListItem
 * binds a component to its owning list and a data object. Selection is never stored on the item;
 * it is read from and written to the list's selectedItem. Drags on a live, enabled item are
 * forwarded to the list, and an attribute records a type against a class.
 */
using System;
using UnityEngine;

namespace Vellatix.Gui
{
    public static class UIListUtils
    {
        public static bool IsLeft(this UIList.Pivot pivot)
        {
            return pivot == UIList.Pivot.Left ||
                pivot == UIList.Pivot.TopLeft ||
                pivot == UIList.Pivot.BottomLeft;
        }

        public static bool IsRight(this UIList.Pivot pivot)
        {
            return pivot == UIList.Pivot.Right ||
                pivot == UIList.Pivot.TopRight ||
                pivot == UIList.Pivot.BottomRight;
        }

        public static bool IsCenterX(this UIList.Pivot pivot)
        {
            return pivot == UIList.Pivot.Center ||
                pivot == UIList.Pivot.Top ||
                pivot == UIList.Pivot.Bottom;
        }

        public static bool IsTop(this UIList.Pivot pivot)
        {
            return pivot == UIList.Pivot.Top ||
                pivot == UIList.Pivot.TopLeft ||
                pivot == UIList.Pivot.TopRight;
        }

        public static bool IsBottom(this UIList.Pivot pivot)
        {
            return pivot == UIList.Pivot.Bottom ||
                pivot == UIList.Pivot.BottomLeft ||
                pivot == UIList.Pivot.BottomRight;
        }

        public static bool IsCenterY(this UIList.Pivot pivot)
        {
            return pivot == UIList.Pivot.Center ||
                pivot == UIList.Pivot.Left ||
                pivot == UIList.Pivot.Right;
        }
    }

    public class UIListItem : MonoBehaviour
    {
        [HideInInspector]
        public UIList list;

        [HideInInspector]
        public System.Object item;

        public Animation itemAnimation;

        [HideInInspector]
        public Int32 index;

        public Boolean selected
        {
            get
            {
                // This is a reference comparison on object, so an item counts as selected only
                // when the list holds this exact instance. The list must be assigned first, or
                // reading this property throws.
                return list.selectedItem == item;
            }
            set
            {
                // Only a change is written, so setting true again leaves the list alone. Setting
                // false on a selected item clears the list's selection.
                if (selected != value)
                {
                    list.selectedItem = value ? item : null;
                }
            }
        }

        void Select()
        {
            selected = true;
        }

        public virtual void LazyInit()
        {
        }

        protected virtual void OnDrag(Vector2 delta)
        {
            // Unity's bool check on this is false once the object is destroyed, so a destroyed or
            // disabled item passes no drag to the list.
            if (this && enabled)
            {
                list.OnItemDrag();
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class UIListItemTypeAttribute : Attribute
    {
        /// <summary>
        /// Assigned once in the constructor.
        /// </summary>
        public readonly Type itemType;

        public UIListItemTypeAttribute(Type itemType)
        {
            this.itemType = itemType;
        }
    }
}
