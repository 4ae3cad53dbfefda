/*
 * Passes a transparency value straight to the alpha of a serialized foreground widget, which must
 * be assigned.
 */
using System;
using UnityEngine;

namespace Vellatix.Gui
{
    public class UIPageDot : MonoBehaviour
    {
        [SerializeField]
        private UIWidget foreground;

        public void SetTransparency(Single transparency)
        {
            foreground.alpha = transparency;
        }
    }
}
