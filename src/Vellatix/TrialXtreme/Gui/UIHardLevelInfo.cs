/*
 * Blocks selecting a hard level that needs the previous one completed and is not itself completed,
 * and shows a localized locked message. Otherwise selection proceeds as in UILevelInfo.
 */
using UnityEngine;
using Vellatix.Json;

namespace Vellatix.TrialXtreme.Gui
{
	public class UIHardLevelInfo : UILevelInfo
	{
		[SerializeField]
		Asset _contextNotificationPumpkins;
		
		public override void Select ()
		{
			LevelInfo li = (LevelInfo)item;
            if(li.NeedComplelePrevious() && !li.isCompleted) {
				Vellatix.Gui.UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("Hard_levelLocked"), null);
            } else {
                base.Select ();
            }
		}
	}
}
