// Stand-in for the Unity engine's asset types (textures, materials, shaders, fonts, meshes, text) as blank placeholders that hold their values, and the immediate-mode GUI and Gizmos that draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; set; } = 4;
		public int height { get; set; } = 4;
		public FilterMode filterMode { get; set; }
		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; }
	}

	public class Texture2D : Texture
	{
		byte[] _data = new byte[0];
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { this.format = format; }
		public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
		public static Texture2D whiteTexture { get { return new Texture2D(4, 4); } }
		public static Texture2D blackTexture { get { return new Texture2D(4, 4); } }
		/// <summary>
		/// Stores the given bytes without decoding them, so width, height and pixels stay as they
		/// were, unlike Unity, which decodes PNG or JPG data and resizes the texture; the result is
		/// true for any non-empty array.
		/// </summary>
		public bool LoadImage(byte[] data) { _data = data ?? new byte[0]; return _data.Length > 0; }
		/// <summary>
		/// Returns the bytes last passed to LoadImage, or an empty array, rather than encoding the
		/// pixels as Unity does.
		/// </summary>
		public byte[] EncodeToPNG() { return _data; }
		public byte[] EncodeToJPG() { return _data; }
		public byte[] EncodeToJPG(int quality) { return _data; }
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		public void SetPixel(int x, int y, Color color) { }
		/// <summary>
		/// SetPixel and SetPixels keep nothing and GetPixel always gives Color.clear, unlike Unity,
		/// which stores and returns pixel colours.
		/// </summary>
		public Color GetPixel(int x, int y) { return Color.clear; }
		public Color[] GetPixels() { return new Color[width * height]; }
		public void SetPixels(Color[] colors) { }
		public bool Resize(int width, int height) { this.width = width; this.height = height; return true; }
		public void Compress(bool highQuality) { }

		public Rect[] PackTextures(Texture2D[] textures, int padding)
		{
			var rects = new Rect[textures.Length];
			// Ignores the textures' sizes and the padding and builds no atlas; it splits the width
			// into equal strips, so 4 textures give x = 0, 0.25, 0.5, 0.75, each 0.25 wide and
			// full height.
			for (int i = 0; i < rects.Length; i++) rects[i] = new Rect((float)i / rects.Length, 0f, 1f / rects.Length, 1f);
			return rects;
		}
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
		public static RenderTexture active { get; set; }
		public bool Create() { return true; }
		public void Release() { }
	}

	public class Cubemap : Texture { }

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, ETC_RGB4 = 34 }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }

	public class Shader : Object
	{
		public static int globalMaximumLOD { get; set; } = int.MaxValue;
		public int maximumLOD { get; set; } = int.MaxValue;
		public bool isSupported { get { return true; } }
		public static Shader Find(string name) { return new Shader { name = name }; }
		/// <summary>
		/// Uses the string's hash code, so two names can share an id, unlike Unity, which gives
		/// each name its own id.
		/// </summary>
		public static int PropertyToID(string name) { return name.GetHashCode(); }
		public static void SetGlobalColor(string name, Color color) { }
		public static void SetGlobalFloat(string name, float value) { }
		public static void SetGlobalTexture(string name, Texture value) { }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> _props = new Dictionary<string, object>();
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; foreach (var p in source._props) _props[p.Key] = p.Value; name = source.name; }
		public Shader shader { get; set; }
		public int renderQueue { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
		T Get<T>(string key, T def) { return _props.TryGetValue(key, out var v) && v is T t ? t : def; }
		/// <summary>
		/// Always true, whatever the shader, unlike Unity, which checks whether the shader declares
		/// the property.
		/// </summary>
		public bool HasProperty(string name) { return true; }
		public void SetColor(string name, Color value) { _props[name] = value; }
		public Color GetColor(string name) { return Get(name, Color.white); }
		public void SetFloat(string name, float value) { _props[name] = value; }
		public float GetFloat(string name) { return Get(name, 0f); }
		public void SetInt(string name, int value) { _props[name] = value; }
		public void SetVector(string name, Vector4 value) { _props[name] = value; }
		public Vector4 GetVector(string name) { return Get(name, Vector4.zero); }
		public void SetTexture(string name, Texture value) { _props[name] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
		public void SetTextureOffset(string name, Vector2 value) { _props[name + "_ST_offset"] = value; }
		public Vector2 GetTextureOffset(string name) { return Get(name + "_ST_offset", Vector2.zero); }
		public void SetTextureScale(string name, Vector2 value) { _props[name + "_ST_scale"] = value; }
		public Vector2 GetTextureScale(string name) { return Get(name + "_ST_scale", Vector2.one); }
		public void CopyPropertiesFromMaterial(Material mat) { foreach (var p in mat._props) _props[p.Key] = p.Value; }
		public void EnableKeyword(string keyword) { }
		public void DisableKeyword(string keyword) { }
	}

	public class Font : Object
	{
		public Material material { get; set; }
		public bool dynamic { get { return true; } }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Vector2[] uv2 { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public Color32[] colors32 { get; set; } = new Color32[0];
		public int[] triangles { get; set; } = new int[0];
		public Vector4[] tangents { get; set; } = new Vector4[0];
		public BoneWeight[] boneWeights { get; set; } = new BoneWeight[0];
		public Matrix4x4[] bindposes { get; set; } = new Matrix4x4[0];
		public int subMeshCount { get; set; } = 1;
		public int vertexCount { get { return vertices.Length; } }
		public Bounds bounds { get; set; }
		/// <summary>
		/// Resets only vertices, triangles and uv; normals, colours, tangents and bone data are
		/// kept, unlike Unity, which clears them all.
		/// </summary>
		public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; }
		public void RecalculateNormals() { }
		public void RecalculateBounds() { }
		public void Optimize() { }
		public int[] GetTriangles(int submesh) { return triangles; }
		public void SetTriangles(int[] triangles, int submesh) { this.triangles = triangles; }
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true) { }
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public int subMeshIndex { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	public struct BoneWeight
	{
		public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
		public float weight0, weight1, weight2, weight3;
	}

	public class TextAsset : Object
	{
		public TextAsset() { }
		public TextAsset(string text) { this.text = text; }
		public TextAsset(byte[] bytes) { _bytes = bytes; }
		readonly byte[] _bytes;
		public string text { get; set; } = "";
		public byte[] bytes { get { return _bytes ?? System.Text.Encoding.UTF8.GetBytes(text); } }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; set; }
		public Rect rect { get; set; }
	}

	public class GUIStyle
	{
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public GUIStyle() { }
		/// <summary>
		/// Copies only fontSize, unlike Unity, which copies every setting of the other style.
		/// </summary>
		public GUIStyle(GUIStyle other) { fontSize = other.fontSize; }
	}

	public class GUIStyleState
	{
		public Color textColor { get; set; }
	}

	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public class GUIContent
	{
		public string text { get; set; }
		public GUIContent(string text) { this.text = text; }
	}

	public class GUISkin : Object
	{
		public GUIStyle label { get; set; } = new GUIStyle();
		public GUIStyle button { get; set; } = new GUIStyle();
	}

	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static GUISkin skin { get; set; } = new GUISkin();
		public static int depth { get; set; }
		public static string tooltip { get; set; } = "";
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static bool Button(Rect position, string text) { return false; }
		public static bool Button(Rect position, string text, GUIStyle style) { return false; }
		public static void Box(Rect position, string text) { }
		public static void DrawTexture(Rect position, Texture image) { }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static Matrix4x4 matrix { get; set; }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawIcon(Vector3 center, string name) { }
	}

	public class UnityException : Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
		public UnityException(string message, Exception inner) : base(message, inner) { }
	}
}
