/*
 * Empty base component from which Chain, ContourLine, Pylons and Tube derive.
 */
using UnityEngine;

public class Line : MonoBehaviour {
}
