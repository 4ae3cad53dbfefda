/*
 * An Asset subtype that adds no members.
 */
namespace Vellatix.Gui
{
	public class UIContextItemInfo : Asset
	{
	}
}
