/*
 * An Asset that adds only a valueFormat string.
 */
using UnityEngine;

namespace Vellatix
{
	public class KeyAsset : Asset
	{
		public string valueFormat;
	}
}
