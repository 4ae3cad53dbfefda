/*
 * Line settings for a tube: material, radius, count, and step and angle limits.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme {
	public class Tube : Line {
		public Material material;
		public float radius = 1;
		public int count = 12;
		public float maxStep = 1;
		public float maxAngle = 10;
	}
}
