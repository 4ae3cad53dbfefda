/*
 * Reports a click event for a toggle, labelled with the on or off string depending on whether the
 * UIToggle on the same object is checked when evnt is read.
 */
using Vellatix.Analytics;
using UnityEngine;

[RequireComponent(typeof (UIToggle))]
public class UIClickToggleEventButton : UISelectableEventButton {
    [SerializeField]
    private string _onEventLabel;

    [SerializeField]
    private string _offEventLabel;

    private UIToggle _checkBox;

    [SerializeField]
    private GAClick.ActionType _action;


    /// <summary>
    /// The toggle is looked up once, on first enable, and evnt reads it afterwards.
    /// </summary>
    private void OnEnable() {
        if (_checkBox == null) {
            _checkBox = GetComponent<UIToggle>();
        }
    }

    #region Overrides of UISelectableEventButton

    protected override GAEvent evnt {
        get {
            return new GAClick {
                action = _action,
                label =  _checkBox.isChecked ? _onEventLabel : _offEventLabel
            };
        }
    }

    #endregion
}
