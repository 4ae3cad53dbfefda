/*
 * Subscribes to the EtceteraAndroid notification event while enabled and asks the plugin to check
 * for notifications on start. Each event string is parsed as JSON, and its integer "nType" is
 * passed to the static returningFromNotification callback. Parse or conversion errors are logged
 * and not rethrown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using Vellatix.Json;


namespace Vellatix.TrialXtreme.Analytics
{

    public class AnalyticsEventsHelper : MonoBehaviour
    {
        /// <summary>
        /// Starts as an empty handler, so the call in OnNotificationRecievedEvent has something to
        /// run until a listener is assigned.
        /// </summary>
        public static System.Action<int> returningFromNotification = (int notificationType) =>
        {

        };

        private string argsString = "args = \r\n";

        void OnEnable()
        {
            // Listen for EtceteraAndroid events
            EtceteraAndroidManager.notificationReceivedEvent += OnNotificationRecievedEvent;
        }

        void OnDisable()
        {
            // Stop listening for EtceteraAndroid events
            EtceteraAndroidManager.notificationReceivedEvent -= OnNotificationRecievedEvent;
        }

        void Start()
        {
            EtceteraAndroid.checkForNotifications();
        }

        private void OnNotificationRecievedAtLaunch(IDictionary args)
        {
            // Resetting first keeps keys from an earlier notification out of the new text.
            argsString = "args = \r\n";

            foreach (var key in args.Keys)
            {
                argsString += string.Format("{0}: {1}\r\n", key, args[key]);
            }
        }

        private void OnNotificationRecievedEvent(string eventName)
        {
            try
            {
                var jsonHash = JsonHash.FromString(eventName);
                int type;

                // The callback runs only when TryGet reports that it read an "nType" value.
                if (jsonHash.TryGet("nType", out type, 0))
                {
                    returningFromNotification(type);
                }
            }
            catch (OverflowException e)
            {
                Debug.LogError("Incorrect notification event : " + eventName);
                Debug.LogError(e.Message);
            }
            catch (Exception e)
            {
                Debug.LogError("Incorrect notification event : " + eventName);
                Debug.LogError(e.Message);
            }
        }
    }
}
