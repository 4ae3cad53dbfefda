/*
 * An Asset that adds only a bundle name string.
 */
using UnityEngine;

namespace Vellatix
{
	public class SceneInfo : Asset
	{
		public string bundle;
	}
}
