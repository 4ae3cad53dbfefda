/*
 * Supplies the inspector-assigned _characterInfo as the argument returned by GetArg.
 */
using UnityEngine;
using Vellatix.TrialXtreme;
using Vellatix.Gui;

public class UIButtonMessageCharacterInfo : UIButtonMessageArg
{
    [SerializeField]
    CharacterInfo _characterInfo;

    protected override object GetArg()
    {
        return _characterInfo;
    }
}
