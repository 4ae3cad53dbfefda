/*
 * A notification that keeps its invoking frame and answer handler from Init. On the yes button or
 * the Escape key it destroys itself, restores the frame's context and passes the answer to the
 * handler.
 */
using System;

using UnityEngine;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{
public class UIContextLevelCupNotification : UIContextNotificationBase
{
	private UIFrame						_currentFrame;
	private Action<bool>				_answerHandler;

	void G_Escape()
	{
		// Escape pressed during this frame counts as a no answer.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			HandleAnswer(false);
		}
	}
	
	public override void Init(UIFrame frame, Action<bool> answerHandler, object arg)
	{
		_currentFrame = frame;
		_answerHandler = answerHandler;
	}

	#region UI events
	
	public void G_Yes()
	{
		HandleAnswer(true);
	}
	
	#endregion
	
	void HandleAnswer(bool ok)
	{
		if (!this)
		{
			Debug.LogError("UIContextLevelCupNotification handling answer arfter been destroyed");
			return;
		}
		
		// Deactivated first because Destroy only takes effect at the end of the frame.
		gameObject.SetActive(false);
		Destroy(gameObject);
		
		if (!_currentFrame)
		{
			Debug.LogError("UIContextUnifiedMessage handling answer arfter invoking frame been destroyed");
			return;
		}
		
		_currentFrame.gameObject.SetActive(true);
		_currentFrame.ShowContext(true);

		// The handler runs only after the frame is shown again, and is skipped if the frame was
		// destroyed.
		if (_answerHandler != null)
		{
			_answerHandler(ok);
		}
	}
}

}
