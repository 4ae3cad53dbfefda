/*
 * Cup whose title names a bike: both GetTitle overloads build the place title from the linked
 * MotoInfo's "title" string instead of the cup's own.
 */
using UnityEngine;
using Vellatix.Json;


namespace Vellatix.TrialXtreme
{
public class CupBikeInfo : CupSimpleInfo
    {
        [SerializeField]
        protected MotoInfo _motoInfo;
        public override string GetTitle(JsonHash profile)
        {
            return GetTitle(GetPlace(profile), _motoInfo.GetString("title"));
        }

        public override string GetTitle(int position)
        {
            return GetTitle(position, _motoInfo.GetString("title"));
        }

    }
}
