/*
 * Asset that groups leagues into three tiers. It exposes them as one list sorted by rating, built
 * lazily on first use and rebuilt whenever it is empty. NextLeague and GetLeague walk that list,
 * and Encode writes each league's hash under "leagues".
 */
using System;
using System.Collections.Generic;
using Vellatix.Json;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
public class Leagues : Asset, IMetaCoding
{             
    public List<LeagueInfo> firstTier;
    public List<LeagueInfo> secondTier;
    public List<LeagueInfo> thirdTier;

    private List<LeagueInfo> _all;

    public List<LeagueInfo> all
    {
        get
        {
            if (_all == null || _all.Count <= 0)
            {
                _all = new List<LeagueInfo>(firstTier.Count + secondTier.Count + thirdTier.Count);
                _all.AddRange(firstTier);
                _all.AddRange(secondTier);
                _all.AddRange(thirdTier);
                _all.Sort((x, y) => x.rating.CompareTo(y.rating));
            }
            
            return _all;
        }
    }
    
    public LeagueInfo NextLeague(LeagueInfo current)
    {
        // A league not in the list gives index -1, so the first league is returned; the last
        // league returns itself.
        var index = all.IndexOf(current);
            
        if (index + 1 == all.Count)
        {
            return current;
        }
            
        return all[index + 1];            

    }

    public LeagueInfo GetLeague(int leagueIndex)
    {
        // Indexes past the end clamp to the last league, so 7 with five leagues gives all[4].
        return all[Mathf.Min(leagueIndex, all.Count - 1)];
    }

    public void Encode(JsonHash hash)
    {
        var leagues = new List<JsonHash>();

        foreach (var league in all)
        {
            var leagueHash = new JsonHash();
            league.Encode(leagueHash);
            leagues.Add(leagueHash);
        }

        hash.Set("leagues", leagues);
    }
}
}
