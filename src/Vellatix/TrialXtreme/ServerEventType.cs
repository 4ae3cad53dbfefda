namespace Vellatix.TrialXtreme
{
	public enum ServerEventType
	{
		Challenge,
		DuelReward,
		DuelLose,
		KnockoutReward,
		KnockoutLose,
		KnockoutFail,
		KnockoutMiss,
		KnockoutRevenge,
		KnockoutRevengeDecline,
		KnockoutRevengeCanceled,
		ContestReward,
		TournamentReward,
		SinglePlayerReward,
		CvcLost,
		CupReward,
		SeasonReward,
		AchievementReward,
		Present,
		Message,
		InfoLink
	}
}
