/*
 * Rebuilds the finish targets list on each show, clearing old rows, then filling it from the
 * level's starsAndStyle.
 */
using Vellatix.Gui;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
  public class UIRideFinishTargets : MonoBehaviour
  {
    [SerializeField] private UIList _uiList;

    void OnShow()
    {
      _uiList.transform.DestroyChildren(true);

      var ride = Ride.instance;
      _uiList.UpdateList(ride.level.starsAndStyle);
    }
  }
}
