using UnityEngine;
using Vellatix.Json;

namespace Vellatix.TrialXtreme
{
/// <summary>
/// Cup titled with the package's title. Use GetCup to find the cup for a package.
/// </summary>
public class CupPackageInfo : CupSimpleInfo
{
    [SerializeField]
    protected Package _package;

    public override string GetTitle(JsonHash profile)
    {
        return GetTitle(GetPlace(profile), _package.GetString("title"));
    }

    public override string GetTitle(int position)
    {
        return GetTitle(position, _package.GetString("title"));
    }

    /// <summary>
    /// Returns the first cup bound to this package, compared by reference, or null if none is.
    /// </summary>
    public static CupPackageInfo GetCup(Package pack)
    {
        return ClrUnityUtils.FirstOrDefault(ClrUnityUtils.Where(Assets.GetItems<CupPackageInfo>(), cup => cup._package == pack));
    }
}
}
