/*
 * Plain container describing one ride: level, bike and rider, recorded bytes, time, completed
 * tasks, opponent and bike stats.
 */
namespace Vellatix.TrialXtreme
{
public class RideData
{
	public LevelInfo level;
	public MotoInfo.Descriptor moto;
	public CharacterInfo.Descriptor character;
	
	public byte[] record;
	
	public float time;

	public Task[] completedTasks;
	
	public string opponentId;
	public string[] opponentIds;
	public string opponentName;
	
	public bool isFriend;
	
	public float bikePower;
	public float bikeSpeed;
	public float bikeJump;
}

}
