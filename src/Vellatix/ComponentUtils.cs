/*
 * Extension helpers for Unity objects. Clone wraps Object.Instantiate with its overloads,
 * GetParentComponent wraps GetComponentInParent, and GetSortedChildren returns a transform's
 * direct children sorted by a string key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Vellatix
{
	public static class ComponentUtils
	{
		public static T Clone<T>(this T original) where T : Object
		{
			return Object.Instantiate(original);
		}

		public static T Clone<T>(this T original, Transform parent) where T : Object
		{
			return Object.Instantiate(original, parent);
		}

		public static T Clone<T>(this T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return Object.Instantiate(original, position, rotation);
		}

		public static T GetParentComponent<T>(this Component component) where T : Component
		{
			return component.GetComponentInParent<T>();
		}

		public static T GetParentComponent<T>(this GameObject obj) where T : Component
		{
			return obj.GetComponentInParent<T>();
		}

		public static T GetComponent<T>(this GameObject obj, bool includeInactive) where T : Component
		{
			// Searches the object itself and then its descendants; includeInactive lets inactive
			// children be found.
			return obj.GetComponentInChildren<T>(includeInactive);
		}

		public static List<Transform> GetSortedChildren(this Transform trans, bool includeInactive)
		{
			return GetSortedChildren(trans, t => t.name, includeInactive);
		}

		public static List<Transform> GetSortedChildren(this Transform trans, Func<Transform, string> key, bool includeInactive)
		{
			var children = new List<Transform>();
			foreach (Transform child in trans)
			{
				// activeSelf checks only the child's own flag, so children of an inactive
				// transform are still included.
				if (includeInactive || child.gameObject.activeSelf) children.Add(child);
			}
			// Ordinal comparison orders by character codes: "Item10" comes before "Item2", and
			// upper case before lower case.
			children.Sort((a, b) => string.CompareOrdinal(key(a), key(b)));
			return children;
		}
	}
}
