/*
 * Shows the player's finished knockouts, the complement of the open list, in a paged grid. The
 * grid is rebuilt from the server each time the frame is shown. The fetch runs inside a fade, and
 * its ServerResponse is marked done whether or not the component survived the request.
 */
namespace Vellatix.TrialXtreme.Gui
{
    using System.Collections.Generic;
    using UnityEngine;
    using Vellatix.Gui;

    public class UIKnockoutsArchive : MonoBehaviour
    {
        [SerializeField]
        private UIPagedGrid _knockoutGrid;
        [SerializeField]
        private UIKnockoutArchiveItem _knockoutViewSource;

        private void OnShow()
        {
            RefreshList();
        }

        protected void RefreshList()
        {
            Vellatix.Gui.UI.instance.ExecuteInFade(() =>
            {
                ServerResponse serverResponce = new ServerResponse() { done = false };
                GameServer.FetchKnockouts((knockouts) =>
                {
                    // The grid is only touched while the component still exists.
                    if (this)
                    {
                        // Keeps only finished knockouts, the ones the open-knockouts list filters
                        // out.
                        knockouts = ClrUnityUtils.Where(knockouts, (knockout) => knockout.state == KnockoutState.Finished);
                        FillGrid(knockouts);
                    }
                    serverResponce.done = true;
                }, false);

                return serverResponce;
            });
        }

        private void FillGrid(IEnumerable<Knockout> knockouts)
        {
            // Removed immediately so the old items are no longer children when Reposition lays out
            // the new clones.
            foreach (var item in _knockoutGrid.GetComponentsInChildren<UIKnockoutArchiveItem>())
            {
                DestroyImmediate(item.gameObject);
            }

            var group = _knockoutGrid.GetComponent<UIChooseList>();
            var parent = _knockoutGrid.transform;

            int i = 0;
            foreach (var knockout in knockouts)
            {
                var item = ComponentUtils.Clone(_knockoutViewSource, parent);
                item.transform.localScale = Vector3.one;
                // Names run Knkockuot000, Knkockuot001 and so on.
                item.name = string.Format("Knkockuot{0:000}", i++);
                item.Init(group, knockout);
                item.UpdateItem(knockout);
            }

            _knockoutGrid.Reposition();
            // The choose list is initialised after Reposition, from the grid's resulting page
            // size.
            group.Init(_knockoutGrid.arrangement, _knockoutGrid.pageRealWidth, _knockoutGrid.pageRealHeight);
        }
    }
}
