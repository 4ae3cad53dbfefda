/*
 * Holds a serialized event name and parameter and exposes them through virtual properties, so
 * subclasses can supply computed values instead.
 */
using Vellatix.Analytics;
using UnityEngine;

public class UIFlurryButton : MonoBehaviour {
    [SerializeField]
    protected string eventName;

    [SerializeField]
    protected string eventParemeter;

    #region Override

    protected virtual string evnt {
        get { return eventName; }
    }

    protected virtual string parameter {
        get { return eventParemeter; }
    }

    #endregion

    void OnClick() {
        
    }
}
