/*
 * Keeps every UITweener on _tweenerObject disabled from Awake until the first trigger entry. After
 * _secondsToWait seconds it enables each one and calls Play(true). If the object is not assigned,
 * both steps log an error and do nothing.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Collider))]
public class TweenTrigger : MonoBehaviour
{
    [SerializeField]
    GameObject _tweenerObject;
    [SerializeField]
    float _secondsToWait;

    bool _entered;
    bool _started;

    void Awake()
    {
        if (!_tweenerObject)
        {
            Debug.LogError("Tweener object not set");
            return;
        }

        // Disabling the tweeners here stops them from running before the trigger fires.
        var tweeners = _tweenerObject.GetComponents<UITweener>();
        if (tweeners != null && tweeners.Length > 0)
        {
            foreach (var item in tweeners)
            {
                item.enabled = false;
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Later entries are ignored, so only one delayed activation is ever queued.
        if (!_entered)
        {
            _entered = true;

            StartCoroutine(StartWork());
        }
    }

    IEnumerator StartWork()
    {
        yield return new WaitForSeconds(_secondsToWait);

        Activate();
    }

    void Activate()
    {
        if (!_tweenerObject)
        {
            Debug.LogError("Tweener object not set");
            return;
        }

        var tweeners = _tweenerObject.GetComponents<UITweener>();
        // _started makes activation happen once. An object with no tweeners leaves _started false
        // and changes nothing.
        if(tweeners != null && tweeners.Length > 0 && !_started)
        {
            foreach (var item in tweeners)
            {
                item.enabled = true;
                item.Play(true);
            }
            _started = true;
        }
    }
}
