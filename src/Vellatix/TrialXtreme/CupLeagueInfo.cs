/*
 * Cup tied to a league: its place is a fixed serialized value whatever the profile holds, and both
 * GetTitle overloads use the league's name.
 */
using Vellatix.Json;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
public class CupLeagueInfo : CupInfo
{
    [SerializeField]
    private int _place;
    [SerializeField]
    private LeagueInfo _league;

    public LeagueInfo league
    {
        get { return _league; }
    }

    public override int GetPlace(JsonHash profile)
    {
        return _place;
    }

    public override string GetTitle(JsonHash profile)
    {
        return GetTitle(GetPlace(profile), league.GetName());
    }

    public override string GetTitle(int position)
    {
        return GetTitle(position, league.GetName());
    }

}
}
