/*
 * Selecting this grid page asks the UIMotoChange above it to select the bike held by the page's
 * first UIMotoInfoStub child.
 */
using UnityEngine;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIMotoPage : UIGridPage
    {
        public override void Select()
        {
            ComponentUtils.GetParentComponent<UIMotoChange>(this).SelectBike(GetComponentInChildren<UIMotoInfoStub>().motoInfo);
        }
    }
}
