/*
 * Each frame, while the main key or, when enabled, any extra key is held, sends the named message
 * to the receiver or to this object.
 */
using UnityEngine;

public class UIKeys : MonoBehaviour {

    #region Member Variables

    [SerializeField]
    private KeyCode _keyCode;
    [SerializeField]
    private bool _useExtra;
    [SerializeField]
    private KeyCode[] _extraKeys;

    public string function;
    public GameObject receiver;

    #endregion

    #region Monobehaviours

    // Update is called once per frame
    void Update () 
    {
        // GetKey stays true while the key is held, so Send repeats every frame.
        if (Input.GetKey(_keyCode)) 
        {
            Send();
            return;
        }
        
        if (!_useExtra)
        {
            return;
        }
        
        // Returning after the first match sends at most once per frame.
        foreach (var o in _extraKeys) 
        {
            if (Input.GetKey (o)) 
            {
                Send();
                return;
            }
        }
    }

    #endregion

    #region Controls

    private void Send()
    {
        if (!string.IsNullOrEmpty (function)) 
        {
            // A null receiver falls back to this object.
            var go = receiver == null ? gameObject : receiver;
            go.SendMessage (function, SendMessageOptions.DontRequireReceiver);
        }
    }

    #endregion
}
