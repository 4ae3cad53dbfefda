/*
 * Frame component whose argument-taking show handler ignores its argument and calls the
 * parameterless OnShow.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme
{
    public class UIUpdatePanel : MonoBehaviour
    {
        [SerializeField] private GameObject[] _objects = null;

        private void OnShow()
        {
        }

        private void OnShowArgs(object arg)
        {
            OnShow();
        }
    }
}
