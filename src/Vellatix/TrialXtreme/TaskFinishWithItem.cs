using System.Collections.Generic;

namespace Vellatix.TrialXtreme
{
	/// <summary>
	/// Finish the ride wearing the bike or rider part item.
	/// </summary>
	public class TaskFinishWithItem : Task
	{
		public Asset item;

		public override IEnumerator<bool> GetChecker(Ride ride)
		{
			while (true)
			{
				yield return ride.state != Ride.State.Undefined && (Config.currentMotoDescriptor.activeParts.Contains(item as MotoPartInfo) || ride.characterDescriptor.activeParts.Contains(item as CharacterPartInfo));
			}
		}

		public override string GetDescription()
		{
			return LanguageUtils.Localize("Task_Finish_With_Item", item.GetString("title"));
		}
	}
}
