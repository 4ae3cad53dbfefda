/*
 * Base for analytics services attached to scene objects: each subclass handles events in
 * ProcessEvent, and the static helpers find a service in a shared dictionary keyed by type and
 * pass it an event. Unity's quit and pause messages are routed to the overridable hooks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using NGUITools = NGUITools;
using UIButtonMessage = UIButtonMessage;
using Vellatix;

namespace Vellatix.Analytics {
	public abstract class AbstractAnalyticsService:MonoBehaviour {

		[SerializeField]
		protected bool debug;
		public abstract Enum eventType { get; }

		public abstract void ProcessEvent (GAEvent e);

		protected static Dictionary<Type, AbstractAnalyticsService> services = new Dictionary<Type, AbstractAnalyticsService> ();

		public static AbstractAnalyticsService GetService (Type serviceClass) {
			// Throws KeyNotFoundException when no service is stored under the type, so Event<T>
			// throws in that case too.
			return services [serviceClass];
		}

		public static T GetService<T> (Type serviceClass) where T:AbstractAnalyticsService {
			return services [serviceClass] as T;
		}

		public static void Event<T> (GAEvent e) where T:AbstractAnalyticsService {
			GetService (typeof(T)).ProcessEvent (e);
		}


		protected virtual void QuitApplication() {}
		protected virtual void PauseApplication () { }

		void OnApplicationQuit () {
			QuitApplication ();
		}

		void OnApplicationPause () {
			PauseApplication ();
		}
	}
}
