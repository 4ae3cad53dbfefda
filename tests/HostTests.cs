/*
 * Runs Host.dll in its own dotnet process, types commands on its standard input ending with quit,
 * and checks the printed text. Each test instance gets a fresh temporary folder as working
 * directory, so repeated runs in one test share the relative host-data folder and whatever the
 * program kept there.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

public class HostTests
{
	readonly string _data = Path.Combine(Path.GetTempPath(), "host-tests-" + Guid.NewGuid().ToString("N"));

	/// Starts the program as a player would, from its own working directory with the README's relative --data, types the commands and returns what it printed.
	string Run(string server, params string[] commands)
	{
		int port = TestSetup.FreePort();
		Directory.CreateDirectory(_data);
		var start = new ProcessStartInfo("dotnet")
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			WorkingDirectory = _data,
		};
		// "off" is passed as it is; any other value names a data file beside the test assembly.
		if (server != "off") server = Path.Combine(AppContext.BaseDirectory, server);
		foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "Host.dll"), "--data", "host-data", "--server", server, "--port", port.ToString() })
			start.ArgumentList.Add(arg);
		using (var host = Process.Start(start))
		{
			// Output is read before commands are written, so a full output pipe cannot stall the
			// process.
			var output = host.StandardOutput.ReadToEndAsync();
			foreach (var command in commands) host.StandardInput.WriteLine(command);
			host.StandardInput.WriteLine("quit");
			Assert.True(host.WaitForExit(120000));
			return output.Result;
		}
	}

	[Fact]
	public void NewPlayerGetsTheTermsThenTheTutorialAndAVeteranTheDailyBonusAndTheMenu()
	{
		var newPlayer = Run("new-player.json", "wait 3", "show", "click Ok", "wait 2", "show");
		Assert.Contains("Frame: LegalTerms(Clone)", newPlayer);
		Assert.Contains("Level loaded: Forest1", newPlayer);

		var veteran = Run("veteran.json", "wait 3", "show", "click Continue", "wait 2", "show");
		// Coins shown on DailyReward and then on MainMenu must differ by the 100 bonus.
		var before = System.Text.RegularExpressions.Regex.Match(veteran, @"Frame: DailyReward\(Clone\)  Coins: (\d+)");
		var after = System.Text.RegularExpressions.Regex.Match(veteran, @"Frame: MainMenu\(Clone\)  Coins: (\d+)");
		Assert.Equal(int.Parse(before.Groups[1].Value) + 100, int.Parse(after.Groups[1].Value));
		Assert.Contains("button UI/MainMenu(Clone)/Play", veteran);
	}

	[Fact]
	public void WithTheServerDownLoginOffersRetryOrOfflineAndGoesOnOffline()
	{
		var output = Run("off", "wait 3", "show", "click No", "wait 1", "show", "click Yes", "wait 2", "show");
		Assert.Contains("Can't connect to the game server.", output);
		Assert.Contains("label  UI/UnifiedMessage(Clone)/No/Label: Play offline", output);
		Assert.Contains("You play offline", output);
		Assert.Contains("Frame: Packages(Clone)", output);
		Assert.Contains("label  UI/Packages(Clone)/Grid/Page000/Pack000/Title: Forest", output);
	}

	[Fact]
	public void OptionsAndATwitterSessionAreKeptAcrossANewStart()
	{
		var first = Run("veteran.json", "wait 3", "click Continue", "wait 2", "click BikeShop", "click Photo", "click Twitter", "wait 1", "click UnifiedMessage(Clone)/Yes", "click Back", "click Back", "wait 1",
			"click Options", "show", "click Music", "click Shadows", "show");
		Assert.Contains("TWITTER LOGIN FIRED", first);
		Assert.Contains("toggle UI/Profile(Clone)/Options/Music: on", first);
		Assert.Contains("toggle UI/Profile(Clone)/Options/Music: off", first);
		// The second run uses the same data folder: options stay off and the social session is
		// reused, so no login fires.
		var second = Run("veteran.json", "wait 3", "click Continue", "wait 2", "click Options", "show", "click Back", "wait 1", "click BikeShop", "click Photo", "click Twitter", "wait 1", "show");
		Assert.Contains("toggle UI/Profile(Clone)/Options/Music: off", second);
		Assert.Contains("toggle UI/Profile(Clone)/Options/Shadows: off", second);
		Assert.Contains("toggle UI/Profile(Clone)/Options/Buttons: on", second);
		Assert.DoesNotContain("TWITTER LOGIN FIRED", second);
		Assert.DoesNotContain("Exception", second);
		Assert.Contains("Your photo is shared on Twitter.", second);
	}
}
