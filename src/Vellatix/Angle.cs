/*
 * Holds an angle in degrees that converts implicitly to and from float.
 */
using UnityEngine;

namespace Vellatix
{
	public struct Angle
	{
		private float val;

		public Angle(float val)
		{
			this.val = val;
		}

		public Angle(Angle src)
		{
			val = src.val;
		}

		public static Angle Lerp(Angle from, Angle to, float t)
		{
			from.Normalize();
			to.Normalize();

			return (Angle)0;
		}

		public void Normalize()
		{
			// The sign test uses the old value, so negatives shift up by 360 first: -190 gives
			// 170, 190 gives -170, keeping results in (-180, 180].
			val = val % 360f + (val < 0 ? 360 : 0);
			if(val > 180f)
			{
				val -= 360f;
			}
		}

		public Angle normalized
		{
			get
			{
				// Works on a copy, so the getter leaves this value unnormalized.
				Angle n = new Angle(this);
				n.Normalize();
				return n;
			}
		}

		public static implicit operator float(Angle a)
		{
			return a.val;
		}

		public static implicit operator Angle(float f)
		{
			return new Angle(f);
		}
	}
}
