/*
 * Message box that destroys itself after showTime seconds of real time, which keeps counting while
 * timeScale is 0.
 */
using UnityEngine;

public class UITimeMessageBoard : UIMessageBox
{
    public float showTime = 5 ;
    private float _startTime;

    private void Start()
    {
        _startTime = Time.realtimeSinceStartup;
    }

    private void Update()
    {
        if (Time.realtimeSinceStartup - _startTime >= showTime)
        {
            Destroy(gameObject);
        }
    }
}
