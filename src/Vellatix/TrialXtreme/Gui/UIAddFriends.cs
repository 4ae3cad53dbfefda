/*
 * Keeps a static registry of every instance so that a single static call can show or hide the
 * connect buttons anchored to one side. A reward label is shown alongside each button while a
 * profile counter stays low.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIAddFriends : MonoBehaviour
    {
        [SerializeField]
        private GameObject _connectButton;

        [SerializeField]
        private UILabel _rewardLabel;

        [SerializeField]
        private UIAnchor.Side _anchor;

        /// <summary>
        /// Instances are added in Awake and never removed, so Activate skips entries whose objects
        /// are destroyed.
        /// </summary>
        private static readonly List<UIAddFriends> _instances = new List<UIAddFriends>();

        private void Awake ()
        {
            _instances.Add(this);

            // Hidden until Activate is called for this instance's side.
            _connectButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Активация/деактивация кнопки подключения аккаунта в окне Social Settings.
        /// </summary>
        public static void Activate (bool isActive, UIAnchor.Side side)
        {
            foreach (var instance in _instances)
            {
                if (!instance || instance._anchor != side)
                    continue;

                instance._connectButton.SetActive(isActive);

                if (instance._rewardLabel)
                    instance._rewardLabel.transform.parent.gameObject.SetActive(Profile.GetInt("facebookInvite") < 4);
            }
        }
    }
}
