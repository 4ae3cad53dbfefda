/*
 * Component with no fields or methods.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UITitle : MonoBehaviour
    {
    }
}
