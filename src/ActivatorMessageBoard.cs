/*
 * Shows a message box when a collider on a chosen layer enters this trigger; canAcivate enables or
 * disables the Collider so triggers stop, and _destroyAfter removes this object after the first
 * show.
 */
using UnityEngine;

public class ActivatorMessageBoard : MonoBehaviour
{
    [SerializeField] private UIMessageBoxContentInfo _boardInfo;
    [SerializeField] private LayerMask layerMask;
    private GameObject _message = null;
    [SerializeField] private bool _destroyAfter = true;

    private bool _canActivate = true;
    public bool canAcivate
    {
        get { return _canActivate; }
        set
        {
            if (_canActivate == value)
            {
                return; 
            }

            _canActivate = value;
            if (GetComponent<Collider>())
            {
                GetComponent<Collider>().enabled = value;
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // The shift binds before &, so a collider on layer 8 tests bit 256 of the mask, and zero
        // means that layer is not in layerMask.
        if ((layerMask.value & 1 << other.gameObject.layer) == 0)
        {
            return;
        }

        // Blocks a second box while the first one still exists.
        if (_message != null)
        {
            return; 
        }

        Debug.Log("Acgivate By "+other.gameObject,_boardInfo);
        _message =_boardInfo.Show();
        if (_destroyAfter)
        {
            Destroy(gameObject);
        }
    }
}
