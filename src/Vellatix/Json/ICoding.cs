/*
 * Two interfaces for objects that write themselves into a JsonHash.
 */
namespace Vellatix.Json
{
	public interface ICoding
	{
		void Encode(JsonHash hash);
	}

	public interface IMetaCoding
	{
		void Encode(JsonHash hash);
	}
}
