/*
 * Extension methods that split a knockout's raceResults between the local player and the opponent,
 * who alternate turns. The player who goes first owns indexes 0, 2 and 4, and the other owns 1, 3
 * and 5.
 */
using System.Collections.Generic;
using System.Linq;

namespace Vellatix.TrialXtreme {
    public static class ServerKnockoutsUtils {
        
        public static List<float> GetMyResults(this Knockout knockout) {
            int[] myResultIndexes = (knockout.myTurnIsFirst)
                ? new[] { 0, 2, 4 }
                : new[] { 1, 3, 5 };
		
            return GetResults(knockout, myResultIndexes);
        }

        public static List<float> GetOpponentResults(this Knockout knockout) {
            int[] opponentResultIndexes = (knockout.myTurnIsFirst)
                ? new[] {1, 3, 5}
                : new[] {0, 2, 4};

            return GetResults(knockout, opponentResultIndexes);
        }

        private static List<float> GetResults(Knockout knockout, int[] indexes) {
            List<float> allResults = knockout.raceResults;

            var requiredResults = new List<float>();

            indexes.ForEach(index => {
                // Indexes beyond the recorded results are skipped. With four results, the first
                // player gets [r0, r2] and the second gets [r1, r3].
                if (index < allResults.Count) {
                    requiredResults.Add(allResults[index]);
                }
            });
            return requiredResults;
        }

    }
}
