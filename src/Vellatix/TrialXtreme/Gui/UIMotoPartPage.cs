/*
 * Selecting a grid page hands the moto part of its first UIMotoPartIcon child to the parent
 * UIMotoUpgradeSelect.
 */
using Vellatix.Gui;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
	public class UIMotoPartPage : UIGridPage
	{
        public override void Select()
        {
            this.GetParentComponent<UIMotoUpgradeSelect>().SelectMotoPart(GetComponentInChildren<UIMotoPartIcon>().motoPart);
           
        }
    }
}
