/*
 * Produces a messages analytics event carrying only the action chosen in the inspector, with no
 * label or value set.
 */
using Vellatix.Analytics;
using UnityEngine;

public class UIMessageEventButton : UISelectableEventButton {
    [SerializeField]
    private GAMessages.ActionType _action;

    #region Overrides of UISelectableEventButton

    protected override GAEvent evnt {
        get {
            return new GAMessages {
                action = _action
            };
        }
    }

    #endregion
}
