/*
 * An Asset that only adds a target field pointing at another Asset.
 */
namespace Vellatix
{
	public class AssetReference : Asset
	{
		public Asset target;
	}
}
