/*
 * Extension methods for Unity transforms: clearing and listing children, reparenting, and
 * resetting or copying position, rotation and scale. PutTo and the reset methods return the
 * transform so calls can chain.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Vellatix
{
	public static class TransformUtils
	{
		public static void DestroyChildren(this GameObject obj, bool immediate = true)
		{
			DestroyChildren(obj.transform, immediate);
		}
		public static void DestroyChildren(this Transform obj, bool immediate = true)
		{
			// Children are collected first so that destroying them does not change the hierarchy
			// while it is being enumerated.
			List<Transform> children = new List<Transform>();
			foreach (Transform child in obj)
			{
				children.Add(child);
			}
			foreach (Transform child in children)
			{
				// Destroy defers removal to the end of the frame, while DestroyImmediate removes
				// the child at once.
				if (immediate)
					MonoBehaviour.DestroyImmediate(child.gameObject);
				else
					MonoBehaviour.Destroy(child.gameObject);
			}
		}

		public static IEnumerable<Transform> GetChildren(this Transform trans)
		{
			foreach (Transform child in trans)
				yield return child;
		}

		public static Transform PutTo(this Transform obj, Transform parent)
		{
			obj.parent = parent;
			return obj;
		}

		public static Transform ResetPR(this Transform obj)
		{
			obj.localPosition = Vector3.zero;
			obj.localRotation = Quaternion.identity;
			return obj;
		}
		public static Transform ResetPRS(this Transform obj)
		{
			obj.ResetPR();
			obj.localScale = Vector3.one;
			return obj;
		}
		public static void CopyPR(this Transform obj, Transform from)
		{
			obj.position = from.position;
			obj.rotation = from.rotation;
		}
		public static void SetYAngle(this Transform obj, float y)
		{
			// Vector3 is a struct, so the angles are copied, edited and assigned back.
			Vector3 ea = obj.eulerAngles;
			ea.y = y;
			obj.eulerAngles = ea;
		}

		public static Vector3 OneDir(this Transform trnsfrm)
		{
			// This rotates (1,1,1) into world space and ignores scale, so the result has length √3
			// and not 1.
			return trnsfrm.TransformDirection(Vector3.one);
		}
	}
}
