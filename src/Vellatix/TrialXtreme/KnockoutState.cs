/*
 * Enums for knockout turns and types, server and contest states, why a level can't be played, and
 * layers with fixed numbers that don't change if members are reordered.
 */
namespace Vellatix.TrialXtreme
{
	public enum KnockoutState
	{
		MyTurn,
		TheirsTurn,
		Finished
	}

	public enum KnockoutType
	{
		Default,
		Standard,
		Friend,
		Revenge
	}

	public enum ServerState
	{
		Pending,
		Active,
		Finished
	}

	public enum ContestType
	{
		Tournament,
		CountryVsCountry
	}

	public enum LevelPlayState
	{
		CanPlay,
		PrevNotBeaten,
		PackageNotBought,
		ConditionNotAchieved
	}

	public enum Layer
	{
		MotoGhost = 12,
		WreckageDebris = 13,
		Checkpoint = 14,
		Triggers = 16
	}
}
