using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    /// <summary>
    /// Avatar border that does not yet react to the rating.
    /// </summary>
    public class UIAvatarFrame : MonoBehaviour
    {
        [SerializeField]
        private UITexture avatarFrame;

        /// <summary>
        /// Initialize avatar frame.
        /// </summary>
        /// <param name="rating">User rating value.</param>
        public void Init (int rating)
        {
        }
    }
}
