/*
 * Lists the vehicle packages in the inherited grid and returns to the packages frame on back. Each
 * row is built from the package's own view prefab rather than a shared source. This OnShow starts
 * no subscription prompt.
 */
using Vellatix.Gui;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIVehicleStages : UIPackages
    {
        [SerializeField]
        UIFrameInfo _packagesFrame;

        void OnShow()
        {
            foreach (var pack in _grid.GetComponentsInChildren<UIPackageInfo>())
            {
                Object.DestroyImmediate(pack.gameObject);
            }

            UIChooseList chooseList = _grid.GetComponent<UIChooseList>();
            Transform gParent = _grid.transform;
            int i = 0;
            foreach (var pack in Package.vehiclePackages)
            {
                UIPackageInfo go2 = pack.Load<UIPackageInfo>("view").Clone(gParent);
                go2.transform.localScale = Vector3.one;

                // Only the first vehicle package pulses.
                go2.Pulse(i == 0);

                go2.name = string.Format("Pack{0:000}", i++);

                go2.Init(chooseList, pack);
                go2.UpdateItem(this);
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
