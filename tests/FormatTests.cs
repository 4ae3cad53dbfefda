/*
 * Checks time formats: 83.456 becomes 1:23.456 as a race time but 1:23.45 with two digits, and
 * diffs carry a sign.
 */
using Vellatix;
using Xunit;

public class FormatTests
{
	[Fact]
	public void RaceTimesShowMinutesSecondsAndMilliseconds()
	{
		Assert.Equal("1:23.456", StringUtils.SecondsToRaceTimeString(83.456f));
		Assert.Equal("0:33.100", StringUtils.SecondsToRaceTimeString(33.1f));
		Assert.Equal("0:29.80", StringUtils.SecondsToString(29.8f));
		Assert.Equal("0:33.10", StringUtils.SecondsToString(33.1f));
		Assert.Equal("1:23.45", StringUtils.SecondsToString(83.456f));
		Assert.Equal("-0:01.500", StringUtils.SecondsToRaceDiffString(-1.5f));
		Assert.Equal("+0:01.300", StringUtils.SecondsToRaceDiffString(1.3f));
	}
}
