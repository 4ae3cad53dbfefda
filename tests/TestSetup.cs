using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// Each test starts as the program would on a new device: no objects, no session, an empty settings store, a store that answers unpaid.
static class TestSetup
{
	[ModuleInitializer]
	internal static void FreshDevice()
	{
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
	}

	static GameServerStandIn.Server _server;

	public static int FreePort()
	{
		var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		listener.Start();
		int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	/// Starts the game-server stand-in on a free port of this machine in place of the last one, and points the game at it.
	public static GameServerStandIn.Server Serve(GameServerStandIn.Server server)
	{
		int port = FreePort();
		Vellatix.Registry.settings.Set("serverUrl", "http://127.0.0.1:" + port + "/");
		_server?.Stop();
		_server = server;
		server.Start(port);
		return server;
	}

	/// A new start in the same process: the objects, the session and the static event listeners of the last one are dropped, but those of the assets, which stay loaded as a new process would load them again.
	public static void NewGame()
	{
		EngineLoop.Reset();
		foreach (var type in typeof(Vellatix.Asset).Assembly.GetTypes())
			foreach (var e in type.GetEvents(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
			{
				var field = type.GetField(e.Name, BindingFlags.NonPublic | BindingFlags.Static);
				field?.SetValue(null, Delegate.Combine((field.GetValue(null) as Delegate)?.GetInvocationList().Where(h => h.Target is Vellatix.Asset).ToArray() ?? new Delegate[0]));
			}
		Vellatix.TrialXtreme.GameServer.Logout();
		FreshDevice();
		typeof(Vellatix.Registry).GetField("_settings", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		typeof(Vellatix.Subscription).GetField("_isActive", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		typeof(Vellatix.CountryDetection).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		GoogleIAB.testAnswersPaid = false;
		Vellatix.TrialXtreme.Shop.specialOffers.Clear();
		((System.Collections.IDictionary)typeof(GooglePlayGames.PlayGamesPlatform).GetField("_achievements", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GooglePlayGames.PlayGamesPlatform.Instance)).Clear();
	}
}
