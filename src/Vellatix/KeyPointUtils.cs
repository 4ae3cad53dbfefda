/*
 * Finds a KeyPoint named owner@key, where the owner is an object's name or a given string.
 */
using UnityEngine;

namespace Vellatix
{
	public static class KeyPointUtils
	{
		public static KeyPoint GetPoint(this Object obj, string key)
		{
			return GetPoint(obj.name, key);
		}

		public static KeyPoint GetPoint(this string name, string key)
		{
			return KeyPoint.Find(name + "@" + key);
		}
	}
}
