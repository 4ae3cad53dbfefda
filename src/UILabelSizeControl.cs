using UnityEngine;


/// <summary>
/// UI Label resize control.
/// </summary>
public class UILabelSizeControl : MonoBehaviour {
	public Vector2 	size;
	private UILabel	_label;

	// Use this for initialization
	void Start () 
	{
		_label = GetComponent<UILabel>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		UpdateSize();
	}

	/// <summary>
	/// Updates the size of the label.
	/// </summary>
	void UpdateSize()
	{
		if(_label == null)
		{
			return;
		}
		// The cast truncates: a screen 1366 wide with size.x 0.5 gives a lineWidth of 683.
		int	w = (int) (Screen.width * size.x);
		// A size.x near zero leaves the label's line width untouched.
		if( size.x > 0.0001f &&
			_label.lineWidth != w)
		{
			_label.lineWidth = w;
		}
	}
}
