/*
 * Badge showing how many quests are still incomplete according to `Config`; it hides itself when
 * that count is zero or less. While enabled, it listens to `Profile` key changes and refreshes
 * when the "googleQuests" key changes.
 */
using Vellatix.TrialXtreme;
using UnityEngine;

namespace Vellatix.Gui {
	public class UIGoogleQuestsBadge : MonoBehaviour {
		[SerializeField] UILabel _questsLabel;

		void Start () {
			UpdateWidget();
		}

		void UpdateWidget() {
			// The label is set even when the badge is about to hide, so it is already correct if
			// the badge is shown again.
			_questsLabel.text = Config.googleQuestsIncompleteCount.ToString();

			if(Config.googleQuestsIncompleteCount <= 0) {
				gameObject.SetActive(false);
			}
			else { 
				gameObject.SetActive(true);
			}
		}

		void OnEnable() {
			Profile.keyChanged += ProfileKeyChanged;
		}

		void OnDisable() {
			Profile.keyChanged -= ProfileKeyChanged;
		}

		void ProfileKeyChanged (string key, object value) {
			if(key == "googleQuests") {
				UpdateWidget();
			}
		}
	}
}
