/*
 * On the first press, destroys the listed tweener components and then itself, so later presses do
 * nothing; releases are ignored.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UITweenDisabler : MonoBehaviour
    {
        [SerializeField] public UITweener[] _tweeners;
        
        private void OnPress(bool pressed)
        {
            if(pressed)
            {
                foreach (var tweener in _tweeners)
                {
                    Destroy(tweener);
                }

                Destroy(this);
            }
        }
    }
}
