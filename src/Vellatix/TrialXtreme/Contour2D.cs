/*
 * Asset that stores a list of 2D points, which ContourLine refers to.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme {
	public class Contour2D : ScriptableObject {
		public Vector2[] points;
	}
}
