/*
 * Reports a skinned renderer's bone and root bone names, and makes copies of it with shadow
 * receiving off and this component's material.
 */
using System.Linq;

using UnityEngine;

namespace Vellatix.TrialXtreme
{
	public class SkinnedMeshReference : MonoBehaviour
	{
		[SerializeField]
		public SkinnedMeshRenderer mesh;
		[SerializeField]
		public Material material;

		public string[] GetBoneNames()
		{
			// The names come back in the same order as mesh.bones.
			return mesh.bones.Select(t => t.gameObject.name).ToArray();
		}
		
		public string GetRootBoneName()
		{
			return mesh.rootBone.gameObject.name;
		}

		public SkinnedMeshRenderer CreateMesh()
		{
			var clone = mesh.Clone();
			
			clone.receiveShadows = false;
			clone.sharedMaterial = material;

			return clone;
		}
	}
}
