/*
 * Declares a social backend subclass that adds nothing to SocialBase.
 */
using UnityEngine;

using Object = UnityEngine.Object;

namespace Vellatix.Social
{
    public class GameCenterSocial : SocialBase
    {
        public GameCenterSocial()
        {
        }
    }
}
