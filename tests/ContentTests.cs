/*
 * Checks content loaded from resources through Assets: item counts, package and level links, bike
 * part descriptors and package progress. Each test starts a new game with an empty profile, so
 * nothing begins completed or bought.
 */
using Vellatix;
using Vellatix.Json;
using Vellatix.TrialXtreme;
using Xunit;

public class ContentTests
{
	public ContentTests()
	{
		TestSetup.NewGame();
		Profile.Get().Clear();
	}

	[Fact]
	public void ContentLoadsFromResourcesThroughAssets()
	{
		Assert.Equal(2, Assets.GetItems<MotoInfo>().Count());
		Assert.Equal(2, Assets.GetItems<CharacterInfo>().Count());
		var forest = Assets.GetItem<Package>("Forest");
		Assert.Equal(new[] { "Forest1", "Forest2" }, forest.levels.Select(level => level.name).ToArray());
		Assert.Same(forest, Assets.GetItem<LevelInfo>("Forest2").package);
		Assert.Null(Assets.GetItem<Package>("Bike1"));
		Assert.Equal("mailto:support@example.com", ProductInfo.instance.supportEmail);
	}

	[Fact]
	public void BikeDescriptorReadsBackAppliedPartAndItsPrice()
	{
		var bike = Assets.GetItem<MotoInfo>("Bike1");
		var wheels = Assets.GetItem<MotoPartInfo>("Bike1_Wheels2");
		var descriptor = new MotoInfo.Descriptor(bike);
		// A new descriptor has no added parts, so parts cost 0; applying Wheels2 replaces Wheels1
		// and raises the cost to 500.
		Assert.Equal(0, descriptor.CalculateParts());
		descriptor.SetActivePart(wheels);
		Assert.Contains(wheels, descriptor.activeParts);
		Assert.DoesNotContain(Assets.GetItem<MotoPartInfo>("Bike1_Wheels1"), descriptor.activeParts);
		Assert.Equal(new[] { wheels }, descriptor.GetNewParts());
		Assert.Equal(500, descriptor.CalculateParts());
		var hash = new JsonHash();
		descriptor.Encode(hash);
		// Encoding to JSON text and decoding gives an equal descriptor, while a fresh one for the
		// same bike differs.
		Assert.True(descriptor.Equals(new MotoInfo.Descriptor(JsonHash.FromString(hash.ToString()))));
		Assert.False(descriptor.Equals(new MotoInfo.Descriptor(bike)));
	}

	[Fact]
	public void PackageReportsProgressFromLevelsDone()
	{
		var desert = Assets.GetItem<Package>("Desert");
		int total, units;
		desert.GetProgress(out total, out units);
		Assert.Equal(6, total);
		Assert.Equal(0, units);
		Assert.Equal(LevelPlayState.PackageNotBought, desert.levels[1].playState);
		// Two completed-task keys give 2 units of 6, and the bought key changes the second level
		// from PackageNotBought to CanPlay.
		Profile.ApplyChanges(new JsonHash { { "Desert1_Finish@completed", true }, { "Desert2_Time@completed", true }, { "Desert@bought", true } });
		desert.GetProgress(out total, out units);
		Assert.Equal(2, units);
		Assert.Equal(LevelPlayState.CanPlay, desert.levels[1].playState);
	}
}
