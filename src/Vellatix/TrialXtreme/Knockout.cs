/*
 * Parses one knockout duel from a JSON hash and orients it around the current profile
 * (GameServer.profileId). Whichever of "player" or "opponent" matches the current profile decides
 * whose turn it is and which JSON keys fill the opponent fields, so opponent fields always
 * describe the other rider. A server status of 2 then overrides the turn state with Finished. The
 * receive time drives remainTime locally, and the stake, multipliers, winner and revenge flag feed
 * the derived actualFund, canRevenge and mine properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Vellatix.Json;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
    public class Knockout : IContext
    {
        public string knockoutId;
        public string opponentName;
        public string opponentId;
        public string[] opponentIds;
        public int opponentElo;
        public int fund;
        public int bet;
        /// <summary>
        /// Stored as float; the hash supplies it as-is without conversion.
        /// </summary>
        public float updatedAt;

        public string level;
        public KnockoutState state;
        public KnockoutType knockoutType;
        public float remain;

        private readonly DateTime _receiveTime;
        public string opponentCountry;
        public string winner;
        public string playerMoto;

        /// <summary>
        /// One entry per submitted race, converted to float; its count decides whose turn it is.
        /// </summary>
        public List<float> raceResults = new List<float>();

        /// <summary>
        /// Stake multipliers for the JSON "player" and "opponent" sides; both default to 1.
        /// </summary>
        public float playerSoMultiplyer;
        public float opponentSoMultiplyer;
        public bool revengeDone;

        public float playerBestTime;
        public float opponentBestTime;

        /// <summary>
        /// Keeps the raw status as an enum for CheckPendingKnockout.
        /// </summary>
        private ServerState _serverState;

        /// <summary>
        /// The turn logic relies on the JSON "player" side racing first: for the player side, an
        /// even result count (0, 2, ...) means my turn; for the opponent side, an odd count (1, 3,
        /// ...) does.
        /// </summary>
        public Knockout(JsonHash hash)
        {
            _receiveTime = DateTime.Now;
            hash.TryGet("_id", out knockoutId);

            string player;
            hash.TryGet("player", out player);
            string opponent;
            hash.TryGet("opponent", out opponent);
            hash.TryGet("updatedAt", out updatedAt);
            hash.TryGet("remain", out remain);

            IList results;
            hash.TryGet("raceResults", out results, null);
            foreach (var item in results)
            {
                raceResults.Add(Convert.ToSingle(item));
            }

            // When the current profile is the JSON "player", opponent fields come from the
            // "opponent*" keys and player/opponent best times are read as stored.
            if (player == GameServer.profileId)
            {
                myTurnIsFirst = true;
                state = KnockoutState.TheirsTurn;
                if (results.Count % 2 == 0)
                {
                    state = KnockoutState.MyTurn;
                }

                opponentId = opponent;
                hash.TryGet("opponentName", out opponentName);
                hash.TryGet("opponentCountry", out opponentCountry);
                hash.TryGetStrings("opponentIds", out opponentIds);
                hash.TryGet("opponentElo", out opponentElo);
                hash.TryGet("playerMoto", out playerMoto);

                hash.TryGet("playerBestTime", out playerBestTime);
                hash.TryGet("opponentBestTime", out opponentBestTime);
            }
            else if (opponent == GameServer.profileId)
            {
                myTurnIsFirst = false;
                state = KnockoutState.TheirsTurn;
                if (results.Count % 2 != 0)
                {
                    state = KnockoutState.MyTurn;
                }

                opponentId = player;
                hash.TryGet("playerName", out opponentName);
                hash.TryGet("playerCountry", out opponentCountry);
                hash.TryGetStrings("playerIds", out opponentIds);
                hash.TryGet("playerElo", out opponentElo);
                // The current profile's moto comes from "opponentMoto" on this side.
                hash.TryGet("opponentMoto", out playerMoto);

                hash.TryGet("opponentBestTime", out playerBestTime);
                hash.TryGet("playerBestTime", out opponentBestTime);
            }
            else
            {
                // In this branch no turn state or opponent fields are set; state keeps its default
                // value.
                Debug.LogError("Error. Social id neither player's nor opponent's!!");
            }

            int status = 0;
            hash.TryGet("status", out status);
            // Status 2 overrides any turn state computed above; the raw status is still kept in
            // _serverState.
            if (status == 2)
            {
                state = KnockoutState.Finished;
            }
            _serverState = (ServerState)status;

            hash.TryGet("level", out level);
            hash.TryGet("fund", out fund);
            hash.TryGet("bet", out bet);

            hash.TryGet("winner", out winner);
            int koType = 0;
            hash.TryGet("knockoutType", out koType);
            // Unchecked cast: any integer becomes a KnockoutType.
            knockoutType = (KnockoutType)koType;

            // When the server sends no opponent ids, the knockout id is used as the only entry so
            // playerIds is never empty.
            if (ArrayUtils.IsNullOrEmpty(opponentIds))
            {
                opponentIds = new[] { knockoutId };
            }

            hash.TryGet("pSO", out playerSoMultiplyer, 1f);
            hash.TryGet("oSO", out opponentSoMultiplyer, 1f);
            hash.TryGet("revengeDone", out revengeDone);
        }

        /// <summary>
        /// True only when the winner id equals the current profile id; false when winner is
        /// missing.
        /// </summary>
        public bool mine
        {
            get
            {
                return winner == GameServer.profileId;
            }
        }

        public string contextId
        {
            get
            {
                return knockoutId;
            }
        }

        /// <summary>
        /// Never set by the constructor; stays 0 until a caller assigns it.
        /// </summary>
        public int totalCount { get; set; }

        public bool myTurnIsFirst { get; private set; }

        /// <summary>
        /// Same countdown as Contest: e.g. remain 900000 read 100000 ms ago gives 900000 - 100000 -
        /// 600000 = 200000.
        /// </summary>
        public float remainTime
        {
            get
            {
                TimeSpan diff = DateTime.Now - _receiveTime;
                return remain - (float)diff.TotalMilliseconds - 600000;
            }
        }

        /// <summary>
        /// A revenge match doubles the original bet.
        /// </summary>
        public int revengeBet
        {
            get
            {
                return bet * 2;
            }
        }

        /// <summary>
        /// With a positive bet the base is bet × 2 × 0.85, else the fund; it is scaled by the
        /// current profile's multiplier and rounded. E.g. bet 100, multiplier 1.5: 100 × 2 × 0.85 =
        /// 170, × 1.5 = 255.
        /// </summary>
        public int actualFund
        {
            get
            {
                return Mathf.RoundToInt((bet > 0 ? bet * 2 * 0.85f : fund) * (myTurnIsFirst ? playerSoMultiplyer : opponentSoMultiplyer));
            }
        }

        /// <summary>
        /// Needs a finished duel the current profile did not win, no revenge yet, a known opponent
        /// and a positive bet.
        /// </summary>
        public bool canRevenge
        {
            get
            {
                return state == KnockoutState.Finished && !revengeDone && !mine && !string.IsNullOrEmpty(opponentId) && bet > 0;
            }
        }

        /// <summary>
        /// Pending means the server status is Pending and at most one race result exists.
        /// </summary>
        public bool CheckPendingKnockout()
        {
            return raceResults.Count <= 1 && _serverState == ServerState.Pending;
        }
    }
}
