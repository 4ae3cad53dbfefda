/*
 * Attaching this component runs no code of its own: both callbacks are empty.
 */
using UnityEngine;

public class UIGear : MonoBehaviour
{
	void Start ()
	{
	
	}
	
	void Update ()
	{

	}
	
}
