/*
 * Holds bone names and a root bone name next to this object's skinned renderer.
 */
using UnityEngine;

public class SkinnedMeshEx : MonoBehaviour
{
	public string rootBoneName;
	public string[] boneNames;
	
	public SkinnedMeshRenderer skin
	{
		get { return GetComponent<SkinnedMeshRenderer>(); }
	}
}
