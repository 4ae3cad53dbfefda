/*
 * A click or an Escape release calls Back on the UIFrame from GetParentComponent.
 */
using UnityEngine;

namespace Vellatix.Gui
{
    public class UIBackButton : MonoBehaviour
    {
        void OnClick()
        {
            back();
        }

        void back()
        {
            this.GetParentComponent<UIFrame>().Back();
        }
        
        void Update()
        {
            // True only on the release frame, giving one Back per press.
            if (Input.GetKeyUp(KeyCode.Escape))
                back();
        }
    }
}
