// Stand-in for the Unity engine's global services: Time, Application (levels), Screen, Input, SystemInfo, PlayerPrefs, Debug, QualitySettings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		/// <summary>
		/// Moves only when a frame advances, not within a frame, unlike Unity's, which follows the
		/// real clock.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float timeSinceLevelLoad { get { return time - _levelLoadTime; } }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedTime { get { return time; } }
		public static float timeScale { get; set; } = 1f;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static int frameCount { get; private set; }
		static float _levelLoadTime;

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			// The scaled delta has no cap; Unity limits deltaTime to maximumDeltaTime, which
			// nothing here reads.
			deltaTime = dt * timeScale;
			time += deltaTime;
		}

		internal static void LevelLoaded() { _levelLoadTime = time; }

		internal static void Reset()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = _levelLoadTime = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}

	public static class Application
	{
		static string _persistentDataPath;
		static AsyncOperation _pendingLoad;
		static string _pendingLevel;

		public static string loadedLevelName { get; private set; } = "";
		/// <summary>
		/// Always 0, whatever level is loaded; Unity gives the loaded level's build index.
		/// </summary>
		public static int loadedLevel { get { return 0; } }
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		/// <summary>
		/// Stays false even when platform is set to Android, whereas Unity reports true on mobile
		/// players.
		/// </summary>
		public static bool isMobilePlatform { get { return false; } }
		public static bool isLoadingLevel { get { return _pendingLoad != null; } }
		public static int targetFrameRate { get; set; } = 60;
		public static bool runInBackground { get; set; }
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string version { get; set; } = "1.0";
		public static string bundleIdentifier { get; set; } = "com.example.trialgame";
		public static string identifier { get { return bundleIdentifier; } }
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
		public static string temporaryCachePath { get { return Path.Combine(persistentDataPath, "cache"); } }
		public static readonly List<string> openedUrls = new List<string>();
		public static bool quitRequested { get; private set; }

		public static string persistentDataPath
		{
			get
			{
				// Settable here, unlike Unity's read-only property; setting a path creates the
				// folder and drops the cached PlayerPrefs, so the next read loads that folder's
				// file.
				if (_persistentDataPath == null) persistentDataPath = Path.Combine(AppContext.BaseDirectory, "persistent");
				return _persistentDataPath;
			}
			set
			{
				_persistentDataPath = value;
				Directory.CreateDirectory(value);
				PlayerPrefs.Reload();
			}
		}

		public static void OpenURL(string url)
		{
			openedUrls.Add(url);
			Debug.Log("OpenURL: " + url);
		}

		public static void Quit()
		{
			// Only sets a flag and logs; Unity closes the player.
			quitRequested = true;
			Debug.Log("Application.Quit");
		}

		public static void CaptureScreenshot(string filename)
		{
			// Writes a fixed 8-byte file rather than the rendered frame that Unity saves as a PNG.
			File.WriteAllBytes(Path.IsPathRooted(filename) ? filename : Path.Combine(persistentDataPath, filename), new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
		}

		public static void LoadLevel(string name)
		{
			// Old root objects go at once and any name is accepted, and OnLevelWasLoaded is sent
			// 0; Unity loads a level only if it is in the build, finishes on the next frame, and
			// passes the level's index.
			foreach (var go in GameObject.all.ToArray())
				if (go && go.transform.parent == null && !go._keepOnLoad) Object.DestroyImmediate(go);
			loadedLevelName = name;
			Time.LevelLoaded();
			Debug.Log("Level loaded: " + name);
			foreach (var go in GameObject.all.ToArray())
				if (go && go.transform.parent == null) go.BroadcastMessage("OnLevelWasLoaded", 0, SendMessageOptions.DontRequireReceiver);
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			_pendingLevel = name;
			return _pendingLoad = new AsyncOperation();
		}

		/// <summary>
		/// Loads nothing and reports done at once; Unity adds the named level's objects to the
		/// scene.
		/// </summary>
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return new AsyncOperation { isDone = true }; }

		internal static void RunPendingLoad()
		{
			if (_pendingLoad == null) return;
			var op = _pendingLoad;
			_pendingLoad = null;
			LoadLevel(_pendingLevel);
			op.isDone = true;
		}

		internal static void Reset()
		{
			_pendingLoad = null;
			loadedLevelName = "";
			openedUrls.Clear();
			quitRequested = false;
		}
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static float dpi { get; set; } = 160f;
		public static int sleepTimeout { get; set; }
		public static bool fullScreen { get; set; }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
	}

	public static class Input
	{
		public static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>(), _up = new HashSet<KeyCode>();
		public static Touch[] touches { get; set; } = new Touch[0];
		public static int touchCount { get { return touches.Length; } }
		public static Vector3 acceleration { get; set; }
		public static Vector3 mousePosition { get; set; }
		public static bool multiTouchEnabled { get; set; }
		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return _up.Contains(key); }
		/// <summary>
		/// Mouse buttons always read as up here, and GetAxis always gives 0, unlike Unity, which
		/// reads the devices.
		/// </summary>
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static float GetAxis(string axis) { return 0f; }

		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed && keys.Add(key)) _down.Add(key);
			if (!pressed && keys.Remove(key)) _up.Add(key);
		}

		internal static void EndFrame()
		{
			_down.Clear();
			_up.Clear();
		}
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get; set; } = "standin-device";
		public static string deviceModel { get { return "Stand-in device"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static int systemMemorySize { get { return 4096; } }
		public static int graphicsMemorySize { get { return 1024; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static bool supportsImageEffects { get { return true; } }
		public static bool supportsAccelerometer { get { return false; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> _values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

		internal static void Reload() { _values = null; }

		static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (_values == null)
					_values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) : new Dictionary<string, JsonElement>();
				return _values;
			}
		}

		static void Put(string key, object value) { Values[key] = JsonSerializer.SerializeToElement(value); }

		public static void SetInt(string key, int value) { Put(key, value); }
		public static void SetFloat(string key, float value) { Put(key, value); }
		public static void SetString(string key, string value) { Put(key, value); }
		public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? (int)v.GetDouble() : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? (float)v.GetDouble() : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }
		/// <summary>
		/// Nothing reaches the file until Save is called, and Quit doesn't call it; Unity also
		/// writes PlayerPrefs when the application quits.
		/// </summary>
		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
	}

	public static class Debug
	{
		public static bool isDebugBuild { get { return true; } }
		public static void Log(object message) { Console.WriteLine(message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
		public static void Break() { }
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; }
		public static int antiAliasing { get; set; }
		public static float shadowDistance { get; set; } = 50f;
		public static int currentLevel { get; private set; }
		public static void SetQualityLevel(int index) { currentLevel = index; }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { currentLevel = index; }
		public static int GetQualityLevel() { return currentLevel; }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, WP8Player = 21, MetroPlayerARM = 20 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }
	public enum DeviceType { Unknown, Handheld, Console, Desktop }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Icelandic = 19, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }
}
