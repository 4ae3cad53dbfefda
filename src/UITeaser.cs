using UnityEngine;

/// <summary>
/// Simple script that counts the seconds since it was activated
/// and stops counting when the lifetime has been reached.
/// </summary>

public class UITeaser : MonoBehaviour
{
    public UILabel countdown;
    public GameObject nextPanel;
    private float time = 0f;
    public float lifetime = 3.0f;

    protected void Awake()
    {
        useGUILayout = false;
    }

    /// <summary>
    /// With lifetime zero or less no counting starts; otherwise time rises by 1 each second after a
    /// 1 second delay.
    /// </summary>
    protected void Activate()
    {
        print("teaser activated");
        time = 0;
        if(lifetime > 0)
            InvokeRepeating("minusSec",1,1);
    }

    void minusSec()
    {
        time++;
        // With lifetime 3 the counter stops on its third tick, about 3 seconds after activation.
        if (time >= lifetime)
        {
            CancelInvoke("minusSec");
            print("teaser shut down");
        }
    }

    protected void GetFullVersion()
    {
        Debug.LogWarning("Buy full version");
    }
}
