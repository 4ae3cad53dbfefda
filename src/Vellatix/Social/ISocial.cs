/*
 * Declares an empty marker interface with no members of its own.
 */
namespace Vellatix.Social
{
	public interface ISocial
	{
	}
}
