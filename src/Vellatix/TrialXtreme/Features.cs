/*
 * Feature components tag a child object with a stat key and a value. The parent Features sums them
 * per key when asked and caches each total. Each Feature clears its key's cached total when it
 * starts.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System.Linq;

namespace Vellatix.TrialXtreme
{
	public class Feature : MonoBehaviour
	{
		public Key key;
		public float value;

		private void Start()
		{
			this.GetParentComponent<Features>().NeedUpdate(key);
		}

		public enum Key
		{
			Power,
			Speed,
			Jump,
			Brake,
			Tilt,
		}
	}

	public class Features : MonoBehaviour
	{
		private IDictionary<Feature.Key, float> _values = new Dictionary<Feature.Key, float>();

		public void NeedUpdate(Feature.Key key)
		{
			_values.Remove(key);
		}

		public float GetValue(Feature.Key key)
		{
			float val;
			if(!_values.TryGetValue(key, out val))
			{
				// Only active children are counted, and a key with no features caches 0.
				val = GetComponentsInChildren<Feature>().Where(f => f.key == key).Sum(f => f.value);
				_values.Add(key, val);
			}
			return val;
		}
	}
}
