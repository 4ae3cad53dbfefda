namespace Vellatix.TrialXtreme
{
	/// <summary>
	/// Values follow declaration order, so inserting or reordering members renumbers later ones.
	/// </summary>
	public enum ServerEventType
	{
		Message,
		Present,
		Challenge,
		DuelReward,
		DuelLose,
		ContestReward,
		TournamentReward,
		SinglePlayerReward,
		KnockoutReward,
		KnockoutLose,
		KnockoutMiss,
		KnockoutFail,
		KnockoutRevenge,
		KnockoutRevengeDecline,
		KnockoutRevengeCanceled,
		SeasonReward,
		CupReward,
		AchievementReward,
		CvcLost,
		InfoLink
	}
}
