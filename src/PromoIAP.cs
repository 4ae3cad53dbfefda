/*
 * Declares a Unity component holding three private flags, all starting false.
 */
using UnityEngine;

public class PromoIAP : MonoBehaviour
{
	private bool readyForCheck = false;
	private bool firstChecked = false;
	private bool isBusy = false;
}
