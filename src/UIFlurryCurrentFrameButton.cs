/*
 * Supplies the Flurry button parameter as the current UI frame's name, or the last frame's name
 * when no frame is current.
 */
using UnityEngine;
using Vellatix.Gui;
using Vellatix.TrialXtreme;

public class UIFlurryCurrentFrameButton : UIFlurryButton
{
	protected override string parameter 
	{
		get
		{
			var frame = UI.instance.currentFrameInfo;
			return frame == null ? UI.instance.LastFrame().name : frame.name;
		}
	}
}
