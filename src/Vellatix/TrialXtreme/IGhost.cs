/*
 * A ghost joins context, identity and rider descriptors with a recorded run and its time, level,
 * country, league, bet and prize.
 */
namespace Vellatix.TrialXtreme
{
	public interface IRider
	{
		MotoInfo.Descriptor moto { get; }
		CharacterInfo.Descriptor character { get; }
	}

	public interface IGhost : IContext, IIdentity, IRider
	{
		byte[] record { get; }
		float time { get; }
		string level { get; }
		string country { get; }
		int league { get; }
		int bet { get; }
		int prize { get; }
	}
}
