/*
 * Holds the server's result after a ride: best and opponent times, rating before and after, coins
 * for the duel and tasks, old and new positions and a master counter.
 */
using Vellatix.Json;

namespace Vellatix.TrialXtreme
{
    public class RideResult
    {
        public float bestTime;
        public float eloOld;
        public float eloNew;
        public float opponentTime;

        public int coinsForDuel;
        public int coinsForTasks;
        public int position;
        public int positionOld;
        public int opponentPosition;
        public int masterCounter;

        public RideResult(JsonHash hash)
        {
            hash.TryGet("bestTime", out bestTime);
            hash.TryGet("opponentTime", out opponentTime);
            hash.TryGet("eloOld", out eloOld);
            hash.TryGet("eloNew", out eloNew);

            hash.TryGet("coinsForDuel", out coinsForDuel);
            hash.TryGet("coinsForTasks", out coinsForTasks);

            // The hash keys "myPos", "myPosOld" and "opponentPos" map to differently named fields.
            hash.TryGet("myPos", out position);
            hash.TryGet("myPosOld", out positionOld);
            hash.TryGet("opponentPos", out opponentPosition);
            hash.TryGet("masterCounter", out masterCounter);
        }
    }
}
