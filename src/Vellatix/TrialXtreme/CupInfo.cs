/*
 * Base asset for cups: a cup's progress is the profile integer at its composed "amount" key, and
 * the cup counts as achieved once that is above zero. Subclasses define the place, and GetTitle
 * maps places 1 to 3 onto localized bronze, silver and gold names. GetMaxCupForCategory scans
 * every cup asset with a given view name for the achieved one with the highest place.
 */
using Vellatix.Json;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
public abstract class CupInfo : Asset, IMetaCoding
{
    public int coinsReward;
    public int condition;

    [SerializeField]
    protected string _viewName;

    public abstract string GetTitle(JsonHash profile);
    public abstract int GetPlace(JsonHash profile);
    public abstract string GetTitle(int position);

    public int GetProgress(JsonHash profile)
    {
        return profile.GetInt(ComposedKey("amount"), 0);
    }

    public bool IsAchived(JsonHash profile)
    {
        return GetProgress(profile) > 0;
    }

    public virtual void Encode(JsonHash jsonHash)
    {
        jsonHash.Set("coinsReward", coinsReward);
        jsonHash.Set("condition", condition);
    }

    public static CupInfo GetMaxCupForCategory(JsonHash profile, string cupViewName)
    {
        var maxPlace = 0;
        CupInfo maxCup = null;
        foreach(var cup in Assets.GetItems<CupInfo>())
        {
            // Ties keep the first cup found because the place must be strictly higher. A null
            // result means no achieved cup has a place above zero.
            if (cup._viewName == cupViewName && cup.GetPlace(profile) > maxPlace && cup.IsAchived(profile))
            {
                maxPlace = cup.GetPlace(profile);
                maxCup = cup;
            }
        }
        return maxCup;
    }

    public string GetTitle(int position, string assetTitle)
    {
        var stringKey = string.Empty;
        switch (position)
        {
            case 1:
                stringKey = "Cup_bronzePlace";
                break;
            case 2:
                stringKey = "Cup_silverPlace";
                break;
            case 3:
                stringKey = "Cup_goldPlace";
                break;
            // Any other position, including 0, is logged as an error and titled gold.
            default:
                Debug.LogError("Error. Wrong position for in CupView: " + position);
                stringKey = "Cup_goldPlace";
                break;
        }
        return LanguageUtils.Localize("Cup_title", LanguageUtils.Localize(stringKey), assetTitle);
    }
}
}
