/*
 * Restarts each child tweener forward from its beginning whenever the object is enabled; the list
 * is gathered once in Awake from active children.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UITweenReset : MonoBehaviour
    {
        private UITweener[] _tweeners;
        
        private void Awake()
        {
            _tweeners = GetComponentsInChildren<UITweener>();
        }

        private void OnEnable()
        {
            _tweeners.ForEach(tweener =>
            {
                tweener.ResetToBeginning();
                tweener.Play(true);
            });
        }
    }
}
