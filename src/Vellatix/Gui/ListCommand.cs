/*
 * An empty class with no members or behaviour.
 */
namespace Vellatix.Gui
{
	public class ListCommand
	{
	}
}
