/*
 * Checks push registration, screen recording, language fallback and audio options, reading several
 * results from console output. The constructor starts a new game and redirects Console.Out into
 * _log. Dispose restores the console and English as the system language, so one test cannot leave
 * German labels or a redirected console for the next. Boot serves a save with the tutorial done
 * and passes the daily reward when it appears.
 */
using System;
using System.IO;
using UnityEngine;
using Vellatix;
using Vellatix.Gui;
using Xunit;
using Object = UnityEngine.Object;

public class MediaTests : IDisposable
{
	readonly StringWriter _log = new StringWriter();
	readonly TextWriter _console = Console.Out;

	public MediaTests()
	{
		TestSetup.NewGame();
		Console.SetOut(_log);
	}

	public void Dispose()
	{
		Console.SetOut(_console);
		Application.systemLanguage = SystemLanguage.English;
		Language.Reset();
		EngineLoop.Reset();
	}

	static void Boot()
	{
		TestSetup.Serve(new GameServerStandIn.Server("{\"player\": {\"tutorialComplete\": 1}}"));
		Object.Instantiate(Resources.Load<GameObject>("Scenes/_Main"));
		// A fresh save may land on the daily reward first, so either frame ends the wait.
		EngineLoop.RunUntil(() => Frame() == "MainMenu" || Frame() == "DailyReward");
		if (Frame() == "DailyReward")
		{
			Click("Take");
			Click("Continue");
			EngineLoop.RunUntil(() => Frame() == "MainMenu");
		}
	}

	static string Frame()
	{
		return UI.instance.currentFrameInfo ? UI.instance.currentFrameInfo.name : null;
	}

	static void Click(string name)
	{
		// Sends OnClick straight to the child of the current frame, then runs one second of game
		// time so the resulting frame change can finish.
		UI.instance.currentFrame.transform.Find(name).SendMessage("OnClick");
		EngineLoop.Run(1f);
	}

	[Fact]
	public void PushTokenGoesToGameOfWhalesAndANotificationToAnalytics()
	{
		Boot();
		EngineLoop.RunUntil(() => Vellatix.TrialXtreme.Analytics.AnalyticsHelper.isInitialized);
		EtceteraAndroidManager.notificationReceived("{\"nType\": 3}");
		var log = _log.ToString();
		Assert.StartsWith("local-", APNController.registrationId);
		Assert.Contains("GameOfWhales started: STORE_GOOGLEPLAY", log);
		Assert.Contains("GameOfWhales token gcm: " + APNController.registrationId, log);
		Assert.Contains("GameAnalytics design: Returning:From:DuelYourTurn", log);
	}

	[Fact]
	public void RecordButtonShowsStartsAndTheRidePausesAndStopsTheRecording()
	{
		var pause = Object.Instantiate(Resources.Load<GameObject>("UI/RidePause@prefab"));
		var button = pause.transform.Find("RecordVideo");
		Assert.True(button.gameObject.activeSelf);
		button.SendMessage("OnClick");
		Assert.True(Everyplay.IsRecording());
		EveryplayController.Pause();
		Assert.True(EveryplayController.paused);
		EveryplayController.Stop();
		Assert.False(Everyplay.IsRecording());
		Assert.False(EveryplayController.paused);
	}

	[Fact]
	public void LabelsShowTheSystemLanguageWithEnglishFallbackAndItsFont()
	{
		// Set before Language.Reset and before the scene loads, so the labels are first built in
		// German.
		Application.systemLanguage = SystemLanguage.German;
		Language.Reset();
		TestSetup.Serve(new GameServerStandIn.Server("{}"));
		Object.Instantiate(Resources.Load<GameObject>("Scenes/_Main"));
		Play.Until(() => Frame() == "LegalTerms");
		EngineLoop.Frame();
		var label = UI.instance.currentFrame.transform.Find("Text").GetComponent<UILabel>();
		Assert.StartsWith("Mit dem Spielen", label.text);
		// A key with no German text falls back to English.
		Assert.Equal("Purchase failed", "purchaseFailed".Localize());
		Assert.Equal(Resources.Load<UIFont>("Fonts/Latin@GameFont"), Assets.GetItem<FontReferenceInfo>("GameFont").font.replacement);

		Application.systemLanguage = SystemLanguage.English;
		Language.Reset();
		// The same label object changes its text on Language.Reset, without the frame being
		// reloaded.
		Assert.StartsWith("By playing", label.text);
	}

	[Fact]
	public void MenuMusicAndSoundsFollowTheOptions()
	{
		Boot();
		var music = Object.FindObjectOfType<Music>().GetComponent<AudioSource>();
		EngineLoop.Run(1f);
		Assert.True(music.isPlaying);
		Assert.Equal("Menu", music.clip.name);
		Assert.Equal(1f, music.volume);
		var clip = Resources.Load<AudioClip>("Sounds/Hit");
		// Given a length of one second so that a sound started here is still playing when checked.
		clip.length = 1f;

		Click("Options");
		Click("Options/Music");
		Click("Options/Sound");
		// Both players are called with sound off, and neither may leave a source playing the clip.
		SfxQueue.PlayClipAtPoint(clip, Vector3.zero);
		Sfx.PlayClipAtPoint(clip, Vector3.zero);
		Assert.Equal(0f, music.volume);
		Assert.DoesNotContain(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying && s.clip == clip);

		Click("Options/Music");
		Click("Options/Sound");
		Sfx.PlayClipAtPoint(clip, Vector3.zero);
		Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying && s.clip == clip);
		SfxQueue.PlayClipAtPoint(clip, Vector3.zero);
		// One frame passes before the check. Some source must then play the queued clip at 0.75
		// volume.
		EngineLoop.Frame();
		Assert.Equal(1f, music.volume);
		Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying && s.clip == clip && s.volume == 0.75f);
	}
}
