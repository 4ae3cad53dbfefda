/*
 * An Asset subtype that adds no fields or behaviour of its own.
 */
namespace Vellatix
{
  public class FontInfo : Asset
  {
  }
}
