/*
 * Line settings that pair a material and a Contour2D with an offset and step and angle limits.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme {
	public class ContourLine : Line {
		public Material material;
		public Contour2D contour;
		public Vector2 offset;
		public float maxStep = 1;
		public float maxAngle = 5;
	}
}
