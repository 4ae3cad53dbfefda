/*
 * Base for analytics buttons: a click calls the overridable SendEvent, and each subclass builds
 * its event through evnt.
 */
using UnityEngine;

public abstract class UIAbstractEventButton : MonoBehaviour
{
	protected abstract GAEvent evnt{ get; }
	
	[SerializeField]
	protected string label;

	[SerializeField]
	protected int value = -1;

	void OnClick () 
	{
		SendEvent();
	}

	protected virtual void SendEvent()
	{
	}
}
