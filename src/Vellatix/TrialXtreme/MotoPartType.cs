/*
 * Asset describing a part category, with an integer priority defaulting to one.
 */
namespace Vellatix.TrialXtreme
{
	public class MotoPartType : Asset
	{
		public int priority = 1;
	}
}
