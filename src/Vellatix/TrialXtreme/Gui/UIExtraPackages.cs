/*
 * Rebuilds the extra package grid on each show: old views are removed, one view per extra package
 * is cloned and set up, then the grid is laid out and the choose list takes its paging.
 */
using Vellatix;
using Vellatix.Gui;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIExtraPackages : UIPackages
    {
        [SerializeField] private UIFrameInfo _packagesFrame;
        void OnShow()
        {
            foreach (var i in _grid.GetComponentsInChildren<UIPackageInfo>())
            {
               // Immediate destruction keeps the old views out of the Reposition below, since a
               // deferred Destroy would leave them as children until the frame ends.
               DestroyImmediate(i.gameObject);
            }
            var chooseList = _grid.GetComponent<UIChooseList>();
            var gridTransform = _grid.transform;
            int index = 0;
            foreach (var i in Package.extraPackages)
            {
                var view = i.Load<UIPackageInfo>("view").Clone(gridTransform);
                view.transform.localScale=Vector3.one;
                view.Pulse(index==0);
                // Pulse reads index before this post-increment, so only the first view pulses and
                // the names run Pack000, Pack001 and on.
                view.name = string.Format("Pack{0:000}", index++);
                view.Init(chooseList, i);
                view.UpdateItem(this);
            }
            _grid.Reposition();
            chooseList.Init(_grid.arrangement, _grid.pageRealWidth, _grid.pageRealHeight);
        }

        void PressBack()
        {
            _packagesFrame.Show();
        }       
    }
}
