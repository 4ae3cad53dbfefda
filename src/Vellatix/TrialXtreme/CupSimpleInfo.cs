/*
 * Cup whose place equals the player's progress, so a progress of 2 titles it silver. It is titled
 * from its own "title" string and encodes its reward, fame and condition lists.
 */
using System.Collections.Generic;
using Vellatix.Json;
using UnityEngine;
namespace Vellatix.TrialXtreme
{
public class CupSimpleInfo : CupInfo
{
    public List<int> rewards;
    public List<int> rewardsFame;
    public List<int> conditions;

    public override int GetPlace(JsonHash profile)
    {
        return GetProgress(profile);
    }

    public override string GetTitle(JsonHash profile)
    {
        return GetTitle(GetPlace(profile), GetString("title"));
    }

    public override string GetTitle(int position)
    {
        return GetTitle(position, GetString("title"));
    }

    /// <summary>
    /// Base fields are written first, then the three lists under their own keys.
    /// </summary>
    public override void Encode(JsonHash jsonHash)
    {
        base.Encode(jsonHash);
        jsonHash.Set("rewards", rewards);
        jsonHash.Set("rewardsFame", rewardsFame);
        jsonHash.Set("conditions", conditions);
    }
}
}
