/*
 * Initializes the GameOfWhales SDK with the Google Play store identifier when this object awakes.
 */
using UnityEngine;
using Vellatix.TrialXtreme;

public class GoWWrapper : MonoBehaviour {
    [SerializeField] private string version;
    private void Awake() {
        GameOfWhales.Init( "STORE_GOOGLEPLAY" );
    }
}
