// Stand-in for the Unity engine's Resources (assets and views read from Resources/<path>.json, binary TextAssets from Resources/<path>.bytes, missing art as blank placeholders), Instantiate's deep copy, and WWW (real HTTP through HttpClient, and file://).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();
		static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
		static readonly Type[] _placeholders = { typeof(Texture), typeof(AudioClip), typeof(Material), typeof(Font), typeof(Mesh), typeof(Shader), typeof(Sprite), typeof(AnimationClip), typeof(PhysicMaterial) };
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type type)
		{
			if (!_cache.TryGetValue(path, out var obj))
			{
				var file = Path.Combine(root, path + ".json");
				var binary = Path.Combine(root, path + ".bytes");
				if (File.Exists(binary) && type == typeof(TextAsset)) obj = new TextAsset(File.ReadAllBytes(binary)) { name = Path.GetFileName(path) };
				else if (File.Exists(file) && type == typeof(TextAsset)) obj = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
				else if (File.Exists(file)) obj = Parse(path, JsonDocument.Parse(File.ReadAllText(file)).RootElement);
				else if (_placeholders.Any(p => p.IsAssignableFrom(type) || type.IsAssignableFrom(p) && type != typeof(Object)))
					obj = Placeholder(type == typeof(Texture) ? typeof(Texture2D) : type, path);
				else return null;
				_cache[path] = obj;
			}
			if (obj is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			return type.IsInstanceOfType(obj) ? obj : null;
		}

		/// <summary>
		/// Returns an operation that is already done and unloads nothing, so everything in _cache
		/// stays; Unity's version frees unreferenced assets asynchronously.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }

		static Object Placeholder(Type type, string path)
		{
			var obj = type == typeof(Texture2D) ? new Texture2D(4, 4) : type == typeof(Material) ? new Material((Shader)null) : (Object)Activator.CreateInstance(type, true);
			obj.name = Path.GetFileName(path);
			return obj;
		}

		internal static Type FindType(string name)
		{
			if (_types.TryGetValue(name, out var type)) return type;
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				type = asm.GetType(name) ?? asm.GetTypes().FirstOrDefault(t => t.Name == name && typeof(Object).IsAssignableFrom(t));
				if (type != null) break;
			}
			if (type == null) throw new InvalidOperationException("Unknown type in resources: " + name);
			return _types[name] = type;
		}

		static Object Parse(string path, JsonElement json)
		{
			if (!json.TryGetProperty("type", out var typeName))
			{
				var pending = new List<(object, JsonElement)>();
				var go = Build(json, null, pending);
				foreach (var (target, fields) in pending)
				{
					SetFields(target, fields, go);
					Cloner.FillDefaults(target);
				}
				return go;
			}
			var asset = (Object)Activator.CreateInstance(FindType(typeName.GetString()), true);
			asset.name = Path.GetFileName(path);
			_cache[path] = asset;
			SetFields(asset, json, null);
			Cloner.FillDefaults(asset);
			EngineLoop.Call(asset, "Awake");
			EngineLoop.Call(asset, "OnEnable");
			return asset;
		}

		static GameObject Build(JsonElement json, Transform parent, List<(object, JsonElement)> pending)
		{
			var go = new GameObject(json.TryGetProperty("name", out var n) ? n.GetString() : "GameObject", true);
			go.transform.SetParent(parent, false);
			if (json.TryGetProperty("active", out var active)) go._activeSelf = active.GetBoolean();
			pending.Add((go, json));
			pending.Add((go.transform, json));
			if (json.TryGetProperty("components", out var components))
				foreach (var c in components.EnumerateArray())
				{
					var type = FindType(c.GetProperty("type").GetString());
					var component = type == typeof(Transform) ? go.transform : go.GetComponent(type) ?? go.AddComponent(type);
					pending.Add((component, c));
				}
			if (json.TryGetProperty("children", out var children))
				foreach (var child in children.EnumerateArray()) Build(child, go.transform, pending);
			return go;
		}

		static void SetFields(object target, JsonElement json, GameObject tree)
		{
			foreach (var p in json.EnumerateObject())
			{
				if (p.Name == "type" || p.Name == "children" || p.Name == "components" || p.Name == "active") continue;
				if (p.Name == "name" && target is Object) continue;
				FieldInfo field = null;
				for (var t = target.GetType(); t != null && field == null; t = t.BaseType) field = t.GetField(p.Name, Members | BindingFlags.DeclaredOnly);
				if (field != null) { field.SetValue(target, Convert(p.Value, field.FieldType, tree)); continue; }
				var prop = target.GetType().GetProperty(p.Name, Members);
				if (prop != null && prop.CanWrite) { prop.SetValue(target, Convert(p.Value, prop.PropertyType, tree)); continue; }
				if (!(target is GameObject || target is Transform)) throw new InvalidOperationException("No member " + p.Name + " in " + target.GetType());
			}
		}

		static float F(JsonElement e, int i, string name)
		{
			return e.ValueKind == JsonValueKind.Array ? (e.GetArrayLength() > i ? e[i].GetSingle() : 0f) : e.TryGetProperty(name, out var v) ? v.GetSingle() : 0f;
		}

		static object Convert(JsonElement e, Type type, GameObject tree)
		{
			if (e.ValueKind == JsonValueKind.Null) return null;
			if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
			if (type.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(type, e.GetString()) : Enum.ToObject(type, e.GetInt64());
			if (type == typeof(bool)) return e.GetBoolean();
			if (type.IsPrimitive || type == typeof(decimal)) return System.Convert.ChangeType(e.GetDouble(), type);
			if (type == typeof(Vector2)) return new Vector2(F(e, 0, "x"), F(e, 1, "y"));
			if (type == typeof(Vector3)) return new Vector3(F(e, 0, "x"), F(e, 1, "y"), F(e, 2, "z"));
			if (type == typeof(Vector4)) return new Vector4(F(e, 0, "x"), F(e, 1, "y"), F(e, 2, "z"), F(e, 3, "w"));
			if (type == typeof(Quaternion)) return Quaternion.Euler(F(e, 0, "x"), F(e, 1, "y"), F(e, 2, "z"));
			if (type == typeof(Rect)) return new Rect(F(e, 0, "x"), F(e, 1, "y"), F(e, 2, "width"), F(e, 3, "height"));
			if (type == typeof(Color) || type == typeof(Color32))
			{
				var c = new Color(F(e, 0, "r"), F(e, 1, "g"), F(e, 2, "b"), e.ValueKind == JsonValueKind.Array && e.GetArrayLength() < 4 || e.ValueKind == JsonValueKind.Object && !e.TryGetProperty("a", out _) ? 1f : F(e, 3, "a"));
				return type == typeof(Color) ? c : (object)(Color32)c;
			}
			if (typeof(Object).IsAssignableFrom(type) && e.ValueKind == JsonValueKind.String) return Reference(e.GetString(), type, tree);
			if (type.IsArray)
			{
				var items = e.EnumerateArray().Select(i => Convert(i, type.GetElementType(), tree)).ToArray();
				var array = Array.CreateInstance(type.GetElementType(), items.Length);
				for (int i = 0; i < items.Length; i++) array.SetValue(items[i], i);
				return array;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (var i in e.EnumerateArray()) list.Add(Convert(i, type.GetGenericArguments()[0], tree));
				return list;
			}
			var obj = Activator.CreateInstance(type, true);
			SetFields(obj, e, tree);
			return obj;
		}

		static object Reference(string value, Type type, GameObject tree)
		{
			if (value.StartsWith("@")) return Load(value.Substring(1), type);
			if (!value.StartsWith("#") || tree == null) throw new InvalidOperationException("Bad reference " + value);
			var t = value.Length == 1 ? tree.transform : tree.transform.Find(value.Substring(1));
			if (t == null) throw new InvalidOperationException("No object " + value + " in " + tree.name);
			if (type == typeof(GameObject)) return t.gameObject;
			return typeof(Component).IsAssignableFrom(type) ? t.GetComponent(type) : null;
		}
	}

	static class Cloner
	{
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Clone(Object original, Transform parent)
		{
			if (original is Component component)
			{
				var go = (GameObject)Clone(component.gameObject, parent);
				return go.GetComponents(component.GetType())[Array.IndexOf(component.gameObject.GetComponents(component.GetType()), component)];
			}
			var map = new Dictionary<object, object>();
			if (original is GameObject source)
			{
				var copy = CreateTree(source, map);
				copy.name = source.name + "(Clone)";
				foreach (var pair in map.ToArray())
					if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
				copy.transform.SetParent(parent, false);
				copy._activeSelf = source._activeSelf;
				if (copy.activeInHierarchy) copy.Activated();
				return copy;
			}
			if (original is Material material) return new Material(material) { name = original.name + "(Clone)" };
			var clone = (Object)Activator.CreateInstance(original.GetType(), true);
			map[original] = clone;
			CopyFields(original, clone, map);
			clone.name = original.name + "(Clone)";
			return clone;
		}

		static GameObject CreateTree(GameObject source, Dictionary<object, object> map)
		{
			var go = new GameObject(source.name, false) { layer = source.layer, tag = source.tag, isStatic = source.isStatic };
			go._activeSelf = source._activeSelf;
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (var c in source._components)
			{
				if (c is Transform) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(copy);
				map[c] = copy;
			}
			foreach (var child in source.transform.ChildList())
			{
				var childCopy = CreateTree(child.gameObject, map);
				childCopy._activeSelf = false;
				childCopy.transform.SetParent(go.transform, false);
				childCopy._activeSelf = child.gameObject._activeSelf;
			}
			go._activeSelf = false;
			return go;
		}

		static bool Serialized(Type type)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
			if (type.IsArray) return Serialized(type.GetElementType());
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Serialized(type.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface) return false;
			return type.Namespace == "UnityEngine" || type.IsDefined(typeof(SerializableAttribute), false);
		}

		internal static void FillDefaults(object obj)
		{
			for (var t = obj.GetType(); t != null && t.Namespace != "UnityEngine" && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(Members))
				{
					if (f.IsNotSerialized || f.IsLiteral || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !Serialized(f.FieldType) || f.GetValue(obj) != null) continue;
					var type = f.FieldType;
					if (type == typeof(string)) f.SetValue(obj, "");
					else if (type.IsArray) f.SetValue(obj, Array.CreateInstance(type.GetElementType(), 0));
					else if (!typeof(Object).IsAssignableFrom(type) && !type.IsValueType)
					{
						var value = Activator.CreateInstance(type, true);
						if (!type.IsGenericType) FillDefaults(value);
						f.SetValue(obj, value);
					}
				}
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			if (src is Behaviour b) ((Behaviour)dst).enabledSilently = b.enabled;
			for (var t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool engine = t.Namespace == "UnityEngine";
				foreach (var f in t.GetFields(Members))
				{
					if (f.IsNotSerialized || f.IsLiteral) continue;
					if (engine) { f.SetValue(dst, Copy(f.GetValue(src), map, true)); continue; }
					if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !Serialized(f.FieldType)) continue;
					f.SetValue(dst, Copy(f.GetValue(src), map, false));
				}
			}
		}

		static object Copy(object value, Dictionary<object, object> map, bool engine)
		{
			switch (value)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
				case string s: return s;
				case Delegate d: return engine ? d : null;
				case Array a:
					var array = (Array)a.Clone();
					for (int i = 0; i < a.Length; i++) array.SetValue(Copy(a.GetValue(i), map, engine), i);
					return array;
			}
			var type = value.GetType();
			if (type.IsValueType) return value;
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (var item in (IList)value) list.Add(Copy(item, map, engine));
				return list;
			}
			if (engine && !type.IsDefined(typeof(SerializableAttribute), false))
				return type.GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
			var copy = Activator.CreateInstance(type, true);
			CopyFields(value, copy, map);
			return copy;
		}
	}

	public class WWW : IDisposable
	{
		static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly System.Threading.Tasks.Task _task;
		byte[] _bytes = new byte[0];

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			if (url.StartsWith("file://"))
			{
				var path = url.Substring("file://".Length);
				if (path.StartsWith("//")) path = path.Substring(1);
				if (File.Exists(path)) _bytes = File.ReadAllBytes(path);
				else error = "File not found: " + path;
				isDone = true;
				return;
			}
			_task = Send(url, postData, headers);
		}

		async System.Threading.Tasks.Task Send(string url, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null) request.Content = new ByteArrayContent(postData);
				if (headers != null)
					foreach (var h in headers)
						if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value)) request.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
				var response = await _client.SendAsync(request).ConfigureAwait(false);
				_bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				responseHeaders = response.Headers.ToDictionary(h => h.Key.ToUpperInvariant(), h => string.Join(",", h.Value));
				if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				error = e.GetBaseException().Message;
			}
			isDone = true;
		}

		public string url { get; private set; }
		volatile bool _done;
		public bool isDone { get { return _done; } private set { _done = value; } }
		public string error { get; private set; }
		/// <summary>
		/// Progress here is only 0 or 1, and uploadProgress likewise; Unity's WWW reports
		/// intermediate values while data is being transferred.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public float uploadProgress { get { return isDone ? 1f : 0f; } }
		public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();
		public byte[] bytes { get { return _bytes; } }
		public string text { get { return Encoding.UTF8.GetString(_bytes); } }
		public Texture2D texture { get { var t = new Texture2D(4, 4); t.LoadImage(_bytes); return t; } }
		public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(_bytes); }
		public void Dispose() { }
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s); }
	}

	public class WWWForm
	{
		readonly List<string> _fields = new List<string>();
		public Dictionary<string, string> headers { get; } = new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
		public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", _fields)); } }
		public void AddField(string name, string value) { _fields.Add(Uri.EscapeDataString(name) + "=" + Uri.EscapeDataString(value ?? "")); }
		public void AddField(string name, int value) { AddField(name, value.ToString()); }
		/// <summary>
		/// Binary data becomes a base64 text field in the URL-encoded body; Unity's WWWForm sends
		/// binary data as multipart/form-data instead.
		/// </summary>
		public void AddBinaryData(string name, byte[] contents) { AddField(name, System.Convert.ToBase64String(contents)); }
	}
}
