using UnityEngine;

[ExecuteInEditMode()]
public class UITransformSizeControlSimple : MonoBehaviour 
{
	public Vector2		size;

	private Transform	_transform;

	/// <summary>
	/// Use this for initialization
	/// </summary>
	void Start () 
	{
		_transform = transform;
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update () 
	{
		UpdateSize();
	}

	/// <summary>
	/// Update the transform's scale to match the screen width.
	/// </summary>
	void	UpdateSize()
	{
		if(_transform == null)
		{
			return;
		}
		// The cast truncates: a screen 1024 wide with size.x 0.25 gives an x scale of 256.
		int	w = (int) (Screen.width * size.x);
		// Only x is rescaled, and y and z are kept. A size.x near zero leaves the scale alone.
		if( size.x > 0.0001f )
		{
			if(_transform.localScale.x != w)
			{
				_transform.localScale = new Vector3(w, _transform.localScale.y, _transform.localScale.z);
			}
		}
	}

}
