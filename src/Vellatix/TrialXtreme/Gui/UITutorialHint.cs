/*
 * Runs a multi-step tutorial made of several hints. Each hint is visible only while its level
 * equals _hintLevel and its _hintShownKey is unset. A click on any hint advances the level of
 * every UITutorialHint under the parent UI, and each one then updates its own visibility. Once a
 * hint's level passes _maxLevel while its parent is active, it is marked as shown and the settings
 * are saved.
 */
using Vellatix.Gui;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UITutorialHint : MonoBehaviour
    {
        [SerializeField]
        private string _hintShownKey = null;
        [SerializeField]
        private int _hintLevel = 0;
        [SerializeField]
        private int _maxLevel = 0;

        private int level = 0;

        protected void Start()
        {
            handleVisibility();
        }

        private void handleVisibility()
        {
            // Example: _hintLevel 1 is hidden at level 0, shown after one click (level 1) and
            // hidden again after the next.
            bool willShow = !Registry.settings.GetBool(_hintShownKey, false) && level == _hintLevel;
            gameObject.SetActive(willShow);
            if (GetComponent<Collider>()) {
                GetComponent<Collider>().enabled = willShow;
            }
        }

        protected void OnClick()
        {
            performTutorialStep();
        }

        void performTutorialStep()
        {
            UI ui = ComponentUtils.GetParentComponent<UI>(this);
            // Passing true includes inactive hints, which is needed because hidden hints are
            // deactivated objects.
            ui.GetComponentsInChildren<UITutorialHint>(true).ForEach(t => t.ShowNextLevel());
        }

        /// <summary>
        /// Called in chain
        /// </summary>
        public void ShowNextLevel()
        {
            level++;
            handleVisibility();
            if (level > _maxLevel && transform.parent.gameObject.activeInHierarchy) {
                Registry.settings.Set(_hintShownKey, true);
                Registry.Save();
            }
        }
    }
}
