/*
 * Button that sends a GAClick event built from its inspector action type, label and value.
 */
using UnityEngine;

public class UIClickEventButton : UISelectableEventButton
{
	[SerializeField]
	GAClick.ActionType _actionType;

	protected override GAEvent evnt
	{
		get
		{
			return new GAClick()
			{
				action = _actionType,
				label = label,
				value = value
			};
		}
	}

}
