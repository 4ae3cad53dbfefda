/*
 * A DefaultSocial subclass that changes nothing.
 */
namespace Vellatix.Social
{
	public class EditorSocial : DefaultSocial
	{
	}
}
