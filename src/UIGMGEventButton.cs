/*
 * Sends a click event with the GMG action, labelled with the link title of the UIGmgItem required
 * on the same object.
 */
using Vellatix.Analytics;
using Vellatix.TrialXtreme.Gui;
using UnityEngine;

[RequireComponent(typeof (UIGmgItem))]
public class UIGMGEventButton : UISelectableEventButton {
    #region Overrides of UISelectableEventButton
    protected override GAEvent evnt {
        get {
            var gmgBaner = GetComponent<UIGmgItem>();
            return new GAClick {
                action = GAClick.ActionType.GMG,
                label = gmgBaner.linkTitle
            };
        }
    }

    #endregion
}
