using UnityEngine;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIMotoInfoStub : UIChooseListItem
    {
        public MotoInfo motoInfo
        {
            get
            {
                // Returns stored value or null if cast fail
                return item as MotoInfo;
            }
        }
    }
}
