/*
 * An Asset whose only added data is one public UIFont reference.
 */
namespace Vellatix
{
  public class FontReferenceInfo : Asset
  {
    public UIFont font;
  }
}
