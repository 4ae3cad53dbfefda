/*
 * Produces a regular-race analytics event that copies the label and value members inherited from
 * the base button.
 */
using Vellatix.Analytics;
using UnityEngine;

public class UIRegularRaceEventButton : UISelectableEventButton {
    #region Overrides of UISelectableEventButton

    protected override GAEvent evnt {
        get {
            return new GARegularRace {
                label = label,
                value = value
            };
        }
    }

    #endregion
}
