/*
 * BakeAtlas packs the main textures of every mesh renderer under the objects into one atlas,
 * points each mesh's UVs into its rect, and returns a material copy that uses the atlas.
 * CombineMeshes merges the objects' meshes into one new object and drops their renderers.
 */
using System.Linq;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
	public class MeshCombiner
	{
		public Material BakeAtlas(GameObject[] objects, Material material, Texture2D normalMap)
		{
			var renderers = objects.SelectMany(o => o.GetComponentsInChildren<MeshRenderer>()).ToArray();
			var atlas = new Texture2D(1024, 1024);
			var rects = atlas.PackTextures(renderers.Select(r => r.sharedMaterial.mainTexture as Texture2D).ToArray(), 0);
			for (int i = 0; i < renderers.Length; i++)
			{
				var mesh = renderers[i].GetComponent<MeshFilter>().mesh;
				var rect = rects[i];
				// PackTextures returns rects in input order, so rects[i] fits renderers[i]. A rect
				// of (0.5, 0, 0.5, 0.5) maps uv (1, 1) to (1, 0.5).
				mesh.uv = mesh.uv.Select(uv => new Vector2(rect.x + uv.x * rect.width, rect.y + uv.y * rect.height)).ToArray();
			}
			var baked = new Material(material);
			baked.mainTexture = atlas;
			baked.SetTexture("_BumpMap", normalMap);
			return baked;
		}

		public void CombineMeshes(GameObject[] objects, Material material)
		{
			if (objects.Length == 0)
				return;
			var mesh = new Mesh();
			// Local transforms are used, so the objects are expected to share objects[0]'s parent,
			// where the result goes.
			mesh.CombineMeshes(objects.Select(o => new CombineInstance
			{
				mesh = o.GetComponent<MeshFilter>().sharedMesh,
				transform = Matrix4x4.TRS(o.transform.localPosition, o.transform.localRotation, o.transform.localScale)
			}).ToArray());
			var combined = new GameObject("combined");
			combined.transform.parent = objects[0].transform.parent;
			combined.transform.ResetPRS();
			combined.AddComponent<MeshFilter>().sharedMesh = mesh;
			combined.AddComponent<MeshRenderer>().sharedMaterial = material;
			foreach (var o in objects)
				Object.Destroy(o.GetComponent<MeshRenderer>());
		}
	}
}
