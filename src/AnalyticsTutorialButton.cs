/*
 * Unity component that exposes a key and a label string in the inspector.
 */
using UnityEngine;
using Vellatix.Gui;
using Vellatix.Analytics;

public class AnalyticsTutorialButton : MonoBehaviour
{
	[SerializeField]
	string _key;

	[SerializeField]
	string _label;

	void OnClick () 
	{
	}
}
