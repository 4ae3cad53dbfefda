/*
 * Parses JSON text with System.Text.Json into plain objects. Objects become JsonHash, arrays
 * become List<object>, strings stay strings, numbers become long or double, booleans become bool,
 * and null stays null. The parsed document is disposed once the tree has been copied out.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace Vellatix.Json
{
	public static class MiniJSON
	{
		public static object jsonDecode(string json)
		{
			using (var doc = JsonDocument.Parse(json))
			{
				return Decode(doc.RootElement);
			}
		}

		static object Decode(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var hash = new JsonHash();
					foreach (var p in e.EnumerateObject())
					{
						hash[p.Name] = Decode(p.Value);
					}
					return hash;
				case JsonValueKind.Array:
					var list = new List<object>();
					foreach (var item in e.EnumerateArray())
					{
						list.Add(Decode(item));
					}
					return list;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number:
					long n;
					// A whole number that fits a long stays a long; "3" gives 3L, while "3.5",
					// "3.0" and "1e30" give doubles.
					return e.TryGetInt64(out n) ? (object)n : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}
	}
}
