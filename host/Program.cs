// The start: does the engine's part and no more. It starts the game-server stand-in on 127.0.0.1, points the game at it, creates the first scene's objects from their view in Resources/, runs frames, and stands in for screen and touch with typed commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Vellatix.Gui;

public static class Program
{
	public const string firstScene = "Scenes/_Main";

	public static int Main(string[] args)
	{
		var options = new Dictionary<string, string>();
		// Arguments are read in pairs as "-name value" or "--name value" with the leading dashes
		// trimmed, so "--port 9000 --data d" gives port=9000 and data=d; an unpaired last argument
		// is ignored, and a repeated name keeps its later value.
		for (int i = 0; i + 1 < args.Length; i += 2) options[args[i].TrimStart('-')] = args[i + 1];
		// A comma-separated list such as "a,b" adds the two ids "a" and "b" to
		// Prime31.Facebook.friendIds before the game starts.
		if (options.TryGetValue("friends", out var friends)) Prime31.Facebook.friendIds.AddRange(friends.Split(','));
		// The defaults are the player data folder "host-data", veteran.json beside the executable,
		// and port 8642; a port value that isn't a number makes int.Parse throw.
		GameServerStandIn.Server server = Boot(
			options.TryGetValue("data", out var data) ? data : "host-data",
			options.TryGetValue("server", out var serverData) ? serverData : Path.Combine(AppContext.BaseDirectory, "veteran.json"),
			options.TryGetValue("port", out var port) ? int.Parse(port) : 8642);
		Console.WriteLine("Commands: show | click <object path or name> | wait <seconds> | quit");
		string line;
		// The loop ends at the end of input or when Command returns false, which only "quit" does.
		while ((line = Console.ReadLine()) != null && Command(line)) { }
		// The server is null when server data was "off", so there is nothing to stop.
		server?.Stop();
		return 0;
	}

	/// Starts the server stand-in with its own player data (none: "off"), points the game at it and creates the first scene.
	public static GameServerStandIn.Server Boot(string dataPath, string serverData, int port)
	{
		// This is set before the scene is created below, and is first turned into a full path so
		// code run by the scene sees an absolute folder.
		Application.persistentDataPath = Path.GetFullPath(dataPath);
		GameServerStandIn.Server server = null;
		if (serverData != "off")
		{
			server = GameServerStandIn.Server.FromFile(serverData);
			server.Start(port);
		}
		Vellatix.Registry.settings.Set("serverUrl", "http://127.0.0.1:" + port + "/");
		// The root is named "UI", so the full paths that Find and Show use begin with "UI/".
		UnityEngine.Object.Instantiate(Resources.Load<GameObject>(firstScene)).name = "UI";
		// One second of frames lets the new scene run its first updates before any command.
		Wait(1f);
		return server;
	}

	public static bool Command(string line)
	{
		// Splitting into at most two parts keeps object names that contain spaces whole, so "click
		// Play Button" gives "click" and "Play Button". A line with no space gives a single part.
		var parts = line.Trim().Split(new[] { ' ' }, 2);
		switch (parts[0])
		{
			case "quit":
				// Settings are written to PlayerPrefs before the command loop ends.
				Vellatix.Registry.Save();
				return false;
			case "wait":
				// Invariant culture means "0.5" always parses with a dot as the separator.
				Wait(float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture));
				break;
			case "click":
				var target = Find(parts[1]);
				// SendMessage calls OnClick on every component of the object that has it, and does
				// nothing if none has it.
				if (target == null) Console.WriteLine("No button " + parts[1]);
				else target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				// Half a second of frames lets whatever the click started take effect before the
				// next command.
				Wait(0.5f);
				break;
			case "show":
				Show();
				break;
			// A blank line, which is empty after Trim, does nothing.
			case "":
				break;
			default:
				Console.WriteLine("Unknown command " + parts[0]);
				break;
		}
		return true;
	}

	/// Runs frames at the device's pace, so that replies over the network arrive in game time as they would.
	public static void Wait(float seconds)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		// The number of frames is seconds divided by the frame time. With a frame time of 0.02,
		// for example, one second runs 50 frames.
		for (int frame = 1; frame <= seconds / EngineLoop.defaultDeltaTime; frame++)
		{
			EngineLoop.Frame();
			// "ahead" is the planned end time of this frame minus the real elapsed time. The loop
			// sleeps only when it is positive, so frames that run slow are not made up by
			// skipping.
			var ahead = frame * EngineLoop.defaultDeltaTime * 1000 - clock.ElapsedMilliseconds;
			if (ahead > 0) System.Threading.Thread.Sleep((int)ahead);
		}
	}

	/// <summary>
	/// Walks the tree depth-first, parent before children, and stops at any object that is inactive
	/// in the hierarchy, so its whole subtree is skipped.
	/// </summary>
	static IEnumerable<Transform> Active(Transform t)
	{
		if (!t.gameObject.activeInHierarchy) yield break;
		yield return t;
		foreach (Transform child in t)
			foreach (var c in Active(child)) yield return c;
	}

	/// <summary>
	/// Builds the slash-joined path from the root, such as "UI/Menu/Play".
	/// </summary>
	static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

	/// <summary>
	/// An object counts as clickable when it has no collider or an enabled one, and has at least
	/// one enabled MonoBehaviour whose class or a base class declares OnClick.
	/// </summary>
	static bool Clickable(Transform t)
	{
		var collider = t.GetComponent<Collider>();
		return (collider == null || collider.enabled) && t.GetComponents<MonoBehaviour>().Any(c => c.enabled && HasOnClick(c.GetType()));
	}

	static bool HasOnClick(Type type)
	{
		// DeclaredOnly looks at a single type, so the search climbs BaseType. It ends when
		// BaseType becomes null after object.
		return type != null && (type.GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly) != null || HasOnClick(type.BaseType));
	}

	public static GameObject Find(string path)
	{
		var roots = GameObject.FindObjectsOfType<Transform>().Where(t => t.parent == null);
		// The first match in traversal order wins: the full path, the bare name, or the tail after
		// a slash. For example, "Menu/Play" matches "UI/Menu/Play". Returns null when nothing
		// matches.
		return roots.SelectMany(Active).Where(Clickable).FirstOrDefault(t => PathOf(t) == path || t.name == path || PathOf(t).EndsWith("/" + path))?.gameObject;
	}

	public static void Show()
	{
		// With no UI instance, or no current frame, the frame prints as "none".
		var frame = UI.instance ? UI.instance.currentFrame : null;
		Console.WriteLine("Level: " + Application.loadedLevelName + "  Frame: " + (frame ? frame.name : "none") + "  Coins: " + Vellatix.TrialXtreme.Config.coins);
		foreach (var root in GameObject.FindObjectsOfType<Transform>().Where(t => t.parent == null))
			foreach (var t in Active(root))
			{
				var label = t.GetComponent<UILabel>();
				if (label != null && !string.IsNullOrEmpty(label.text)) Console.WriteLine("  label  " + PathOf(t) + ": " + label.text);
				var toggle = t.GetComponent<UIToggle>();
				// A toggle is printed with its on/off state instead of as a button, even when it
				// is clickable. Its label, if any, is printed separately above.
				if (toggle != null) Console.WriteLine("  toggle " + PathOf(t) + ": " + (toggle.value ? "on" : "off"));
				else if (Clickable(t)) Console.WriteLine("  button " + PathOf(t));
			}
	}
}
