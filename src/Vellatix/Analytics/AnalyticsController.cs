/*
 * Keeps one active controller whose inspector-assigned analytics services are filtered down to the
 * supported ones, parented under it and hooked to the Messenger. The static services property
 * builds that filtered array on first use and caches it. Awake must register the instance before
 * reading services. OnEnable and OnDisable add and remove each service's ProcessEvent listener as
 * a matching pair.
 */
using UnityEngine;
using Vellatix;

namespace Vellatix.Analytics {
    public class AnalyticsController : MonoBehaviour {
        AnalyticsServiceInfo[] _services;

        [SerializeField] AnalyticsServiceInfo[] _unsortedServices;
        static AnalyticsController _instance;
        public static AnalyticsServiceInfo[] services {
            get {
                // With no registered controller, callers get an empty array rather than null, so
                // their foreach loops simply do nothing.
                if( _instance == null ) {
                    return new AnalyticsServiceInfo[0];
                }
                // An empty cache is treated like a missing one, so if no service is supported the
                // filter runs again on every access.
                if( _instance._services == null || _instance._services.Length == 0 ) {
                    _instance._services = _instance._unsortedServices.Where( s => s.isSupported ).ToArray();
                }
                return _instance._services;
            }
        }

        void Awake() {
            // Must run first: before _instance is set, services returns an empty array and no
            // service would be parented.
            CheckInstance();
            foreach( var s in services ) {
                Debug.Log( s );
                s.service.transform.parent = transform;
            }
        }

        void OnEnable() {
            foreach( var s in services ) {

                Messenger.AddListener<GAEvent>( s.service.eventType, s.service.ProcessEvent );
            }
        }

        void OnDisable() {
            foreach( var s in services ) {
                // Removal needs the same event type and method that OnEnable added, or the
                // listener stays registered.
                Messenger.RemoveListener<GAEvent>( s.service.eventType, s.service.ProcessEvent );
            }
        }

        void CheckInstance() {
            if( _instance == null ) {
                _instance = this;
            }
        }

    }
}
