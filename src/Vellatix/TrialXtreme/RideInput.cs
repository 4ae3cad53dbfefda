/*
 * A process-wide input map from key name to value; a key never set reads as 0.
 */
using System.Collections.Generic;

namespace Vellatix.TrialXtreme
{
	public static class RideInput
	{
		static Dictionary<string, float> _keys = new Dictionary<string, float>();

		public static void SetKey(string key, float value)
		{
			_keys[key] = value;
		}

		public static float GetKey(string key)
		{
			float value;
			_keys.TryGetValue(key, out value);
			return value;
		}
	}
}
