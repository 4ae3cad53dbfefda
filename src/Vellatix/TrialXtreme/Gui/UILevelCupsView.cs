/*
 * Shows a cups-out-of-levels counter for a package, or for the whole game when no package applies.
 */
using Vellatix.Gui;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
	public class UILevelCupsView : MonoBehaviour
	{
		[SerializeField]
		UILabel _levelCupsLabel;

		[SerializeField]
		UIFrameInfo _levels;

		public Package package { get; private set; }

		public void InitPackage(Package pack)
		{
			package = pack;
			UpdateView();
		}

		private void OnShow()
		{
			UpdateView();
		}

		private void UpdateView()
		{
			// The selected package wins only while the levels frame is current; otherwise the
			// package from InitPackage is used. With neither, the label shows totals, such as
			// "12/30".
			var pack = Ride.selectedPackage && UI.instance.currentFrameInfo == _levels ? Ride.selectedPackage : package ? package : null;
			_levelCupsLabel.text = string.Format("{0}/{1}",
				pack ? pack.levelCups : Config.levelCups,
				pack ? pack.levels.Count : Package.totalLevelsCount);
		}
	}
}
