/*
 * A JSON object stored as a string-keyed dictionary, with typed getters and a writer that turns it
 * back into JSON text. MiniJSON fills it with JsonHash, List<object>, string, long, double, bool
 * or null. Every getter goes through TryGet, where To converts the stored value to the requested
 * type or the default is used. ToString writes nested hashes, lists, ICoding objects and Unity
 * objects recursively.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace Vellatix.Json
{
	public class JsonHash : Dictionary<string, object>
	{
		/// <summary>
		/// A missing key reads as null here, instead of throwing KeyNotFoundException.
		/// </summary>
		public new object this[string key]
		{
			get { object v; return TryGetValue(key, out v) ? v : null; }
			set { base[key] = value; }
		}

		public static JsonHash FromString(string json)
		{
			// Gives null when the JSON root is not an object, such as "[1]".
			return MiniJSON.jsonDecode(json) as JsonHash;
		}

		public void Set(string key, object value)
		{
			base[key] = value;
		}

		public bool TryGet<T>(string key, out T value, T def = default(T))
		{
			object v;
			// A key whose value is null counts as missing: the default is returned with false.
			if (TryGetValue(key, out v) && v != null)
			{
				// Conversion can throw, for example the string "abc" read as an int.
				value = (T)To(v, typeof(T));
				return true;
			}
			value = def;
			return false;
		}

		public int GetInt(string key, int def = 0) { return Get(key, def); }
		public long GetLong(string key, long def = 0) { return Get(key, def); }
		public float GetSingle(string key, float def = 0f) { return Get(key, def); }
		public double GetDouble(string key, double def = 0d) { return Get(key, def); }
		public bool GetBool(string key, bool def = false) { return Get(key, def); }
		public string GetString(string key, string def = null) { return Get(key, def); }
		/// <summary>
		/// A missing key gives an empty array, and a list of longs is converted element by element.
		/// </summary>
		public int[] GetInts(string key) { return Get(key, new int[0]); }
		public IList GetList(string key) { return Get<IList>(key, null); }
		/// <summary>
		/// Each call builds a new list.
		/// </summary>
		public List<T> GetList<T>(string key) { return new List<T>(Get(key, new T[0])); }
		public IEnumerable<T> GetEnum<T>(string key) { return Get(key, new T[0]); }

		public bool TryGetStrings(string key, out string[] value)
		{
			return TryGet(key, out value);
		}

		/// <summary>
		/// With create set, a missing key, or one holding something other than a hash, gets a new
		/// empty hash stored under it.
		/// </summary>
		public JsonHash GetChild(string key, bool create = false)
		{
			var child = this[key] as JsonHash;
			if (child == null && create)
			{
				Set(key, child = new JsonHash());
			}
			return child;
		}

		public bool TryGetAsset<T>(string key, out T value) where T : Asset
		{
			// The stored value is read as a string and looked up as an asset name; a null result
			// gives false.
			value = Assets.GetItem<T>(GetString(key));
			return value != null;
		}

		public T GetAsset<T>(string key, T def) where T : Asset
		{
			T v;
			return TryGetAsset(key, out v) ? v : def;
		}

		public bool TryGetCoding<T>(string key, out T value) where T : ICoding
		{
			return TryGet(key, out value);
		}

		public T GetCoding<T>(string key, T def = default(T)) where T : ICoding
		{
			return Get(key, def);
		}

		public override string ToString()
		{
			var stream = new MemoryStream();
			// The writer is disposed before the stream is read, so all written bytes are in the
			// stream.
			using (var writer = new Utf8JsonWriter(stream))
			{
				Write(writer, this);
			}
			return Encoding.UTF8.GetString(stream.ToArray());
		}

		T Get<T>(string key, T def)
		{
			T v;
			TryGet(key, out v, def);
			return v;
		}

		static object To(object v, Type t)
		{
			// A value already of the requested type is returned as it is, such as a long read as
			// long.
			if (t.IsInstanceOfType(v))
			{
				return v;
			}
			if (t == typeof(string))
			{
				// A Unity object read as a string gives its name, the same as Write produces.
				return v is UnityEngine.Object ? ((UnityEngine.Object)v).name : Convert.ToString(v, CultureInfo.InvariantCulture);
			}
			if (t == typeof(byte[]) && v is string)
			{
				// A string read as a byte array is decoded from base64, the reverse of Write.
				return Convert.FromBase64String((string)v);
			}
			if (t.IsEnum)
			{
				// Accepts either a case-sensitive name or a number, so "Good" and 2 both give
				// QualityLevels.Good.
				return v is string ? Enum.Parse(t, (string)v) : Enum.ToObject(t, Convert.ToInt64(v));
			}
			if (v is JsonHash)
			{
				// A nested hash is passed to a constructor of the target type that accepts it.
				return Activator.CreateInstance(t, v);
			}
			if (t.IsArray && v is IEnumerable && !(v is string))
			{
				var list = new ArrayList();
				foreach (var o in (IEnumerable)v)
				{
					// Null elements stay null and the others are converted, so a list of longs
					// [1,2] becomes int[] {1,2}.
					list.Add(o == null ? null : To(o, t.GetElementType()));
				}
				return list.ToArray(t.GetElementType());
			}
			// Any other value goes through ChangeType: long 5 becomes int 5, and "3" becomes 3. A
			// long that is too big for an int throws OverflowException.
			return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
		}

		static void Write(Utf8JsonWriter w, object v)
		{
			switch (v)
			{
				case null: w.WriteNullValue(); break;
				// Strings must be matched before IEnumerable, because a string is also a sequence
				// of chars.
				case string s: w.WriteStringValue(s); break;
				case bool b: w.WriteBooleanValue(b); break;
				case byte[] bytes: w.WriteBase64StringValue(bytes); break;
				// NaN and infinity fail both numeric cases and fall through to the default case,
				// which writes them as strings such as "NaN".
				case float f when float.IsFinite(f): w.WriteNumberValue(f); break;
				case double d when double.IsFinite(d): w.WriteNumberValue(d); break;
				case Enum e: w.WriteStringValue(e.ToString()); break;
				// Integers are widened to long. ulong and decimal are not listed and are written
				// as strings.
				case int or long or short or byte or uint or ushort or sbyte: w.WriteNumberValue(Convert.ToInt64(v)); break;
				case UnityEngine.Object o: w.WriteStringValue(o.name); break;
				// The object encodes itself into a new hash, which is written in its place. This
				// case comes before IDictionary.
				case ICoding c:
					var hash = new JsonHash();
					c.Encode(hash);
					Write(w, hash);
					break;
				// Dictionaries are matched before IEnumerable because they are also enumerable;
				// each key is written as a string.
				case IDictionary dict:
					w.WriteStartObject();
					foreach (DictionaryEntry e in dict)
					{
						w.WritePropertyName(Convert.ToString(e.Key, CultureInfo.InvariantCulture));
						Write(w, e.Value);
					}
					w.WriteEndObject();
					break;
				case IEnumerable list:
					w.WriteStartArray();
					foreach (var o in list)
					{
						Write(w, o);
					}
					w.WriteEndArray();
					break;
				default: w.WriteStringValue(Convert.ToString(v, CultureInfo.InvariantCulture)); break;
			}
		}
	}
}
