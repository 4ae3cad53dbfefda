using Vellatix;
using Xunit;

public class FormatTests
{
	[Fact]
	public void RaceTimesShowMinutesSecondsAndMilliseconds()
	{
		Assert.Equal("1:23.456", StringUtils.SecondsToRaceTimeString(83.456f));
		Assert.Equal("-0:01.500", StringUtils.SecondsToRaceDiffString(-1.5f));
		Assert.Equal("+0:02.250", StringUtils.SecondsToRaceDiffString(2.25f));
	}
}
