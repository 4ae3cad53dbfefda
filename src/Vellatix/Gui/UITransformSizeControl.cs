/*
 * Sets this object's local scale on X and Y to sizeX times width plus widthAdditive (likewise for
 * height), leaving an axis untouched when its factor isn't positive.
 */
using UnityEngine;

namespace Vellatix.Gui
{
	public class UITransformSizeControl : UISizeControl 
	{
		/// <summary>
		/// Update the size of the transform.
		/// </summary>
		protected override void	UpdateSize(float sizeX, float sizeY)
		{
			Transform	t = transform;
			Vector3		v = t.localScale;
			if(width > 0)
			{
				v.x = sizeX * width + widthAdditive;
			}
			if(height > 0)
			{
				v.y = sizeY * height + heightAdditive;
			}
			// Assigns only on change; sizeX 100, width 0.5, widthAdditive 10 gives X scale 60.
			if(v != t.localScale)
			{
				t.localScale = v;
			}
		}
	}
}
