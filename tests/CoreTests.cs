/*
 * Tests the Messenger event bus, JsonHash round trips through text, and Registry reloading. Two
 * enums with an equal member name and value check that Messenger keys events by enum type as well.
 */
using System;
using System.Reflection;
using Vellatix;
using Vellatix.Json;
using Xunit;

public class CoreTests
{
	/// <summary>
	/// Both members are Allow with value 0, so only the enum type tells them apart.
	/// </summary>
	enum RideEvent { Allow }
	enum OtherEvent { Allow }

	int _allowed;

	void Allow()
	{
		_allowed++;
	}

	[Fact]
	public void MessengerDeliversAcrossFormsByEnumValueAndType()
	{
		string heard = null;
		Action<string> listener = s => heard = s;
		Messenger.AddListener(RideEvent.Allow, listener);
		Messenger<string>.Invoke(OtherEvent.Allow, "other enum");
		// An int argument does not reach a string listener on the same key.
		Messenger.Invoke(RideEvent.Allow, 5);
		Assert.Null(heard);
		Messenger<string>.Invoke(RideEvent.Allow, "level");
		Assert.Equal("level", heard);
		Messenger.RemoveListener(RideEvent.Allow, listener);
		Messenger.Invoke(RideEvent.Allow, "removed");
		Assert.Equal("level", heard);
	}

	[Fact]
	public void MessengerRemovesANewDelegateToTheSameMethod()
	{
		// A separate delegate to the same method removes the first, so only the first Invoke
		// counts and _allowed ends at 1.
		Messenger.AddListener(RideEvent.Allow, new Action(Allow));
		Messenger.Invoke(RideEvent.Allow);
		Messenger.RemoveListener(RideEvent.Allow, new Action(Allow));
		Messenger.Invoke(RideEvent.Allow);
		Assert.Equal(1, _allowed);
	}

	[Fact]
	public void JsonHashKeepsTheShapesCallersReadThroughText()
	{
		var hash = new JsonHash() { { "status", RideEvent.Allow }, { "bet", 500 }, { "record", new byte[] { 1, 2 } } };
		hash.GetChild("score", true).Set("ids", new[] { "a", "b" });
		var read = JsonHash.FromString(hash.ToString());
		Assert.Equal("Allow", read.GetString("status"));
		// Whole numbers read back from text come out as long, so 500 is compared as 500L.
		Assert.Equal(500L, read["bet"]);
		byte[] record;
		Assert.True(read.TryGet("record", out record));
		Assert.Equal(new byte[] { 1, 2 }, record);
		string[] ids;
		read.GetChild("score").TryGetStrings("ids", out ids);
		Assert.Equal(new[] { "a", "b" }, ids);
		int missing;
		// A missing key returns false and still sets the given default, -1.
		Assert.False(read.TryGet("missing", out missing, -1));
		Assert.Equal(-1, missing);
	}

	[Fact]
	public void RegistryReloadsWhatWasSaved()
	{
		Registry.settings.Set("launchCount", 3);
		Registry.Save();
		// Clearing the private static cache forces settings to be read again from what Save
		// stored.
		typeof(Registry).GetField("_settings", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		Assert.Equal(3, Registry.settings.GetInt("launchCount"));
	}
}
