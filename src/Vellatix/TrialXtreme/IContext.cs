/*
 * Small interfaces: a context id, and a player's id, ids and name.
 */
namespace Vellatix.TrialXtreme
{
	public interface IContext
	{
		string contextId { get; }
	}

	public interface IIdentity
	{
		string playerId { get; }
		string[] playerIds { get; }
		string playerName { get; }
	}

	public interface IAchievementProgressListener
	{
	}
}
