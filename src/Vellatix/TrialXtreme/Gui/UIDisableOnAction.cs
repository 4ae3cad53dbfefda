/*
 * Blocks repeated clicks on a button. On a click whose message trigger is OnClick, it turns off
 * the button's collider. The collider is turned back on the next time the object is enabled.
 */
using UnityEngine;
using Vellatix;

namespace Vellatix.TrialXtreme.Gui
{
    [RequireComponent(typeof(UIButtonMessage))]
    [RequireComponent(typeof(BoxCollider))]
    public class UIDisableOnAction : MonoBehaviour
    {
        UIButtonMessage _buttonMessage;
        BoxCollider _buttonCollider;
        bool _disabledOnAction;

        void Awake()
        {
            _buttonMessage = GetComponent<UIButtonMessage>();
            _buttonCollider = GetComponent<BoxCollider>();
        }

        void OnEnable()
        {
            // The flag makes OnEnable only restore a collider that this component turned off,
            // leaving other changes to the collider alone.
            if (_disabledOnAction) {
                _buttonCollider.enabled = true;
                _disabledOnAction = false;
            }
        }

        void OnClick()
        {
            // Unity still delivers OnClick to a disabled behaviour, so the enabled check makes a
            // disabled component ignore clicks.
            if (enabled && _buttonMessage.trigger == UIButtonMessage.Trigger.OnClick) {
                _buttonCollider.enabled = false;
                _disabledOnAction = true;
            }
        }
    }
}
