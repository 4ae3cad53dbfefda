/*
 * Analytics record of one action kind that round-trips through a JsonHash as the enum name under
 * "type"; a missing or unknown name makes Enum.Parse throw in FromHash.
 */
using System;
using Vellatix.Json;

namespace Vellatix.TrialXtreme.Analytics {
	public class AnalyticsAction {
		public enum ActionType {
			None,
			Tournament,
			Race,
			Duel,
		}

		public ActionType type;

		public JsonHash ToHash() {
			var hash = new JsonHash () {
				{"type", type.ToString()},
			};

			return hash;
		}

		public static AnalyticsAction FromHash(JsonHash hash) {
			return new AnalyticsAction () {
				type = (ActionType) Enum.Parse (typeof(ActionType), hash.GetString("type", null))
			};
		}

	}


}
