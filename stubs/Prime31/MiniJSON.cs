// Stand-in for the MiniJSON decoder that ships with Prime31's plugins: objects become Hashtable, arrays ArrayList, numbers double.
using System.Collections;
using System.Text.Json;

public static class MiniJSON
{
	public static object jsonDecode(string json)
	{
		try
		{
			using (var document = JsonDocument.Parse(json))
			{
				return Decode(document.RootElement);
			}
		}
		catch (JsonException)
		{
			return null;
		}
	}

	static object Decode(JsonElement element)
	{
		switch (element.ValueKind)
		{
			case JsonValueKind.Object:
				var table = new Hashtable();
				foreach (var property in element.EnumerateObject())
				{
					table[property.Name] = Decode(property.Value);
				}
				return table;
			case JsonValueKind.Array:
				var list = new ArrayList();
				foreach (var item in element.EnumerateArray())
				{
					list.Add(Decode(item));
				}
				return list;
			case JsonValueKind.String:
				return element.GetString();
			case JsonValueKind.Number:
				return element.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
		}
	}
}
