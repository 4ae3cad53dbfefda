/*
 * Plays an Animation once, _secondsToWait seconds after the first trigger entry. In reverse mode,
 * Start parks the named clip at its end, and Activate plays it from there at speed -1. When that
 * clip reaches time 0, Update plays it once more from time 0.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Collider))]
public class TriggerActivator : MonoBehaviour
{
    [SerializeField]
    Animation _animationToActivate;
    [SerializeField]
    string _animationClipName;
    [SerializeField]
    bool _reverseAnimation;
    [SerializeField]
    float _secondsToWait;

    bool _entered;
    bool _started;

    void Start()
    {
        StopAll();
    }

    void OnTriggerEnter(Collider other)
    {
        // _entered limits this to a single delayed activation, however many colliders enter.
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
        // A missing Animation means nothing plays, and _started stays false.
        if (_animationToActivate != null && !_started)
        {
            if (_reverseAnimation)
            {
                _animationToActivate[_animationClipName].time = _animationToActivate[_animationClipName].length;
                _animationToActivate[_animationClipName].speed = -1.0f;
                _animationToActivate.Play(_animationClipName);
            }
            else
            {
                // The forward case plays the default clip, so _animationClipName is used only in
                // reverse mode.
                _animationToActivate.Play();
            }
            _started = true;   
        }
    }

    void Update()
    {
        // Clearing _reverseAnimation first makes this branch run only once.
        if (_reverseAnimation && _started && _animationToActivate[_animationClipName].time <= 0.0f)
        {
            _reverseAnimation = false;
            _animationToActivate.Stop();
            _animationToActivate[_animationClipName].time = 0.0f;
            _animationToActivate.Play(_animationClipName);
        }  
    }

    void StopAll()
    {
        if (_animationToActivate != null)
        {
            _animationToActivate.Stop();
            if (_reverseAnimation)
            {
                _animationToActivate[_animationClipName].time = _animationToActivate[_animationClipName].length;
            }
        }
    }
}
