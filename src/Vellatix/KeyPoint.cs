/*
 * Named markers kept in a static list while enabled, so Find can look one up by GameObject name;
 * an empty key or no match gives null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vellatix
{
	public class KeyPoint : MonoBehaviour
	{
		private static readonly List<KeyPoint> _points = new List<KeyPoint>();
		public float distance = 1.0f;

		public static KeyPoint Find(string key)
		{
			return !string.IsNullOrEmpty(key) ? ClrUnityUtils.FirstOrDefault<KeyPoint>(_points, k => k.name.Equals(key)) : null;
		}

		private void OnEnable()
		{
			// The Contains check stops repeated enabling from adding duplicates.
			if(!_points.Contains(this))
			{
				_points.Add(this);
			}
		}

		private void OnDisable()
		{
			_points.Remove(this);
		}
	}
}
