using System;
using UnityEngine;
using Vellatix.Gui;
using Vellatix.TrialXtreme;
using Xunit;
using Object = UnityEngine.Object;

/// What a player does in the jobs' tests: starts the game from Scenes/_Main against the server stand-in, waits, reads the frame, clicks through the host, and rides a level whose objects the test places, as a level scene would hold them.
static class Play
{
	public static void Until(Func<bool> done, float seconds = 10)
	{
		EngineLoop.RunUntil(done, seconds);
		Assert.True(done());
	}

	public static string Frame()
	{
		return UI.instance && UI.instance.currentFrameInfo ? UI.instance.currentFrameInfo.name : null;
	}

	/// Starts the game with the server's data and goes on to the main menu, through the daily bonus where it is offered.
	public static void Menu(string data)
	{
		TestSetup.Serve(new GameServerStandIn.Server(data));
		Object.Instantiate(Resources.Load<GameObject>("Scenes/_Main"));
		Until(() => Frame() == "MainMenu" || Frame() == "DailyReward");
		if (Frame() == "DailyReward") Click("Continue");
		Until(() => Frame() == "MainMenu");
	}

	/// Clicks an active button by its path or name, as the host's click command does.
	public static void Click(string button)
	{
		Until(() => Program.Find(button) != null);
		Program.Find(button).SendMessage("OnClick");
		EngineLoop.Frame();
	}

	/// Waits for the level to load and places its start, its finish 100 m on and its ride.
	public static Ride Level(string level, out RideStartPoint start, out RideFinishPoint finish)
	{
		Until(() => Application.loadedLevelName == level && !Application.isLoadingLevel);
		start = new GameObject("Start").AddComponent<RideStartPoint>();
		start.respawn = start.transform;
		finish = new GameObject("Finish").AddComponent<RideFinishPoint>();
		finish.transform.position = Vector3.forward * 100;
		var ride = new GameObject("Ride").AddComponent<Ride>();
		EngineLoop.Frame();
		return ride;
	}

	public static void Enter(Component point, string part = "Frame")
	{
		point.SendMessage("OnTriggerEnter", Ride.instance.moto.transform.Find(part).GetComponent<Collider>());
	}
}
