/*
 * Line subtype that only holds chain settings: link elements, beam and pillar transforms with
 * offsets and rotation flags, and a seed.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme {
	public class Chain : Line {
		public Transform[] elements;
		public Transform beam;
		public Vector3 beamOffset;
		public bool beamRotate = true;
		public float normalOffset = -0.1f;
		public float elementLength = 4;
		public Transform pillar;
		public bool pillarRotate;
		public Vector3 pillarOffset;
		public int randomSeed;
	}
}
