using System.Linq;
using UnityEngine;
using Vellatix;
using Vellatix.TrialXtreme;
using Vellatix.TrialXtreme.Ghost;
using Xunit;

public class RideTests
{
	public RideTests()
	{
		var dir = System.AppContext.BaseDirectory;
		while (!System.IO.Directory.Exists(System.IO.Path.Combine(dir, "Resources/Bikes")))
			dir = System.IO.Path.GetDirectoryName(dir.TrimEnd('/'));
		Resources.root = System.IO.Path.Combine(dir, "Resources");
	}

	static GameServerStandIn.Server _server;
	RideStartPoint _start;
	RideFinishPoint _finish;

	static void Online(string data = "{}")
	{
		var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		listener.Start();
		int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		Registry.settings.Set("serverUrl", "http://127.0.0.1:" + port + "/");
		_server?.Stop();
		_server = new GameServerStandIn.Server(data);
		_server.Start(port);
		Vellatix.Social.SocialManager.LoginDefault();
		bool done = false;
		GameServer.Login(() => done = true);
		EngineLoop.RunUntil(() => done);
	}

	Ride Level(Ride.IRide kind)
	{
		Application.LoadLevel("Forest1");
		var camera = new GameObject("Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		Ride.concreteRide = kind;
		Ride.selectedLevel = Assets.GetItem<LevelInfo>("Forest1");
		_start = new GameObject("Start").AddComponent<RideStartPoint>();
		_start.respawn = _start.transform;
		_finish = new GameObject("Finish").AddComponent<RideFinishPoint>();
		_finish.transform.position = Vector3.forward * 100;
		var ride = new GameObject("Ride").AddComponent<Ride>();
		EngineLoop.Frame();
		return ride;
	}

	static void Enter(Component point, string part = "Frame")
	{
		point.SendMessage("OnTriggerEnter", Ride.instance.moto.transform.Find(part).GetComponent<Collider>());
	}

	[Fact]
	public void TrainingRideReportsItsTimeAndTasks()
	{
		EngineLoop.Reset();
		Online();
		var single = new SingleRide();
		var ride = Level(single);
		Enter(_start);
		EngineLoop.Run(2);
		Enter(_finish);
		RideResult result = null;
		single.SubscribeResult(r => result = r);
		EngineLoop.RunUntil(() => result != null);
		Assert.Equal(Ride.State.Single, ride.state);
		Assert.InRange(ride.distanceTime, 1.9f, 2.1f);
		Assert.Equal(ride.distanceTime, result.bestTime, 3);
		Assert.All(ride.level.stars, task => Assert.True(task.isCompleted));
	}

	static Moto Bike()
	{
		return new MotoInfo.Descriptor(Assets.GetItem<MotoInfo>("Bike1")).CreateMoto();
	}

	[Fact]
	public void GhostGivesBackTheRecordedFrames()
	{
		EngineLoop.Reset();
		var bike = Bike();
		EngineLoop.Frame();
		var writer = new GhostWriter();
		for (int i = 1; i <= 8; i++)
		{
			bike.transform.position = new Vector3(0, i * 0.5f, i * 10.25f);
			bike.transform.rotation = Quaternion.Euler(i * 10, 0, 0);
			writer.Put(i * 0.25f, bike);
		}
		var reader = GhostReader.Decompress(writer.Compress());
		var ghost = Bike();
		Assert.True(reader.Get(1.125f, ghost));
		Assert.Equal(new Vector3(0, 2.25f, 46.125f), ghost.transform.position);
		Assert.Equal(45f, ghost.transform.eulerAngles.x, 1);
		Assert.False(reader.Get(3f, ghost));
		Assert.Equal(82f, ghost.positionZ);
	}
}
