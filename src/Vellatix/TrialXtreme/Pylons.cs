/*
 * Line settings holding a step spacing, a source transform, an offset and a rotate flag.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme {
	public class Pylons : Line {
		public float step = 2;
		public Transform source;
		public Vector3 offset;
		public bool rotate = true;
	}
}
