/*
 * Unity component whose two handlers show the assigned levels frame or return to the light main
 * menu.
 */
using UnityEngine;

using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{
public class UIPackagesStubFrame : MonoBehaviour
{
	[SerializeField]
	UIFrameInfo _levelsFrame;
	
	void PackageSelected() {
		_levelsFrame.Show();
	}

	void PressBack() {
		UIController.instance.ShowMainMenuLight();
	}
}
}
