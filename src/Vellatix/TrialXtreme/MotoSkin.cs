/*
 * Builds a bike's visuals from part prefabs: each part's meshes are moved under the bike and
 * tagged with the part type's name, and older objects with that tag are destroyed first, so one
 * part per type stays. Start removes 'editor'-tagged children, applies the last bought parts from
 * MotoInfo when none are set, prunes '$' LOD variants and can bake an atlas. SetPart and SetParts
 * swap parts later and can flash the new renderers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
	/// <summary>
	/// Класс для сборки скина мотоцикла из частей.
	/// </summary>
	[RequireComponent(typeof(Moto))]
	public class MotoSkin : MonoBehaviour
	{
		
		[SerializeField]
		Material _blinkMaterial;

		[SerializeField]
		Material _ghostMaterial;

		public bool bakeMesh;

		/// <summary>
		/// Holds the latest part per type, and setting a type again replaces its entry.
		/// </summary>
		Dictionary<MotoPartType, MotoPartInfo> _parts = new Dictionary<MotoPartType, MotoPartInfo>();

		void Awake()
		{

		}

		void Start ()
		{
			foreach (var trans in GetComponentsInChildren<Transform>())
				if (trans && trans.gameObject.tag == "editor")
					DestroyImmediate (trans.gameObject);

			//combining parts, if needed
			if (_parts.Count == 0) {
				// Reached only when nothing filled _parts before Start, and these parts get no
				// blink.
				var baseBikeInfo = AssetResourceUtils.GetAsset<MotoInfo> (this);
				foreach (var part in baseBikeInfo.lastBoughtParts)
                    combinePart (part, false);
			}
				
			
			//destroying useless LODs;
			cleanupLod();

            if (bakeMesh)
                Bake();
		}

		public void SetPart (MotoPartInfo part)
		{
			combinePart (part, true);
			cleanupLod();
		}

		public void SetParts (IEnumerable<MotoPartInfo> parts, MotoPartInfo effectPart, bool needAnimation = true)
		{
			parts.ForEach(p => {
				// Only effectPart blinks, and only if needAnimation is true.
				combinePart(p, p == effectPart && needAnimation);
			});
			cleanupLod();
		}

		void combinePart (MotoPartInfo part, bool addEffect)
		{
			//removing equal parts
			foreach (var trans in GetComponentsInChildren<Transform>())
				if (trans && trans.gameObject.tag == part.type.name)
					DestroyImmediate (trans.gameObject);
			
			//combining parts
			_parts[part.type] = part;

            var partInstance = part.Load<Transform>("prefab").Clone().transform;
            // ToArray snapshots the children, since combine reparents them out of partInstance
            // during the loop.
            foreach (var mesh in partInstance.GetChildren().ToArray())
                combine(mesh, transform, part.type, addEffect);

            // The '@' nodes and anything else left in the clone are destroyed with it.
            DestroyImmediate(partInstance.gameObject);
		}

        Transform findChildByName(Transform parent, string name)
        {
            // Searches direct children only and returns the first exact name match, or null.
            foreach (Transform child in parent)
                if (child.gameObject.name == name)
                    return child;
            return null;
        }

		void combine (Transform trans, Transform parent, MotoPartType type, bool addEffect)
		{
			// An '@' node stands for the bike node of the same name, so its children merge into
			// that node instead of the '@' node being moved.
			if (trans.gameObject.name.StartsWith("@"))
            {
                var parentCopy = findChildByName(parent, trans.gameObject.name);
                foreach (var child in trans.GetChildren().ToArray())
                    combine(child, parentCopy, type, addEffect);
			} 
			else 
			{//normal mesh
				// Position and rotation stay as they were relative to the part root, while scale
				// is forced to one.
				var localPos = trans.localPosition;
				var localRot = trans.localRotation;
				var localSc = trans.localScale;
				trans.parent = parent;
				trans.localPosition = localPos;
				trans.localRotation = localRot;
				trans.localScale = Vector3.one;
                trans.gameObject.tag = type.name; // add to daddy part type tag
                trans.gameObject.layer = gameObject.layer;

				if (addEffect) {
					var rend = trans.GetComponent<Renderer> ();
					if (rend)
						StartCoroutine (C_Blink (rend));
				}
			}

        }

		IEnumerator C_Blink (Renderer rend)
		{
			yield return 0;
			if (rend) {
				var old = rend.sharedMaterial;
				// Flashes three times, 0.05 s of blink material then 0.1 s of the original, about
				// 0.45 s in all, and stops early if the renderer is destroyed.
				for (int i = 0; i < 3 && rend; i++) {
					rend.sharedMaterial = _blinkMaterial;
					yield return new WaitForSeconds (0.05f);
					if (rend)
						rend.sharedMaterial = old;
					yield return new WaitForSeconds (0.1f);
				}
				if (rend)
					rend.sharedMaterial = old;
			}
		}

		void cleanupLod()
		{
			foreach (var trans in GetComponentsInChildren<Transform>())
				if (trans)
					cleanupLod(trans.transform);
		}

		void cleanupLod (Transform target)
		{
			GameObject dest = null;
			// For a '$Name' node, Good quality removes the '$' node itself and any other level
			// removes its 'Name' sibling, leaving one variant.
			if (target.gameObject.name.StartsWith("$")) //dest part
			{
				if (Quality.Level == QualityLevels.Good)
					dest = target.gameObject;
				else {
					var source = findChildByName(target.parent, target.gameObject.name.Substring(1));
					if (source)
						dest = source.gameObject;
				}
			}

            if (dest)
                DestroyImmediate(dest);
        }

        /// <summary>
        /// Combines meshes of each rigidbody part of this object
        /// </summary>
        protected void Bake()
        {
            Debug.Log("--- Composing BIKE mesh... ---");
            var startTimeStamp = System.DateTime.Now;

            var meshCombiner = new MeshCombiner();            

            var neededMaterial = Resources.Load("SampleBumpedSpecularMaterial") as Material;
            var baseNormal = Resources.Load("SampleNormalMap") as Texture2D;

            string error = String.Empty;

            var bakedMaterial = meshCombiner.BakeAtlas(new GameObject[] { gameObject }, neededMaterial, baseNormal);

            Debug.Log("--- Atlas for moto made in = " + (System.DateTime.Now - startTimeStamp).TotalSeconds);

            foreach (var part in gameObject.GetComponentsInChildren<Rigidbody>())
            {
                // For each rigidbody, merges only renderers whose direct parent holds that
                // rigidbody and whose shader name lacks 'Transparent'.
                meshCombiner.CombineMeshes(part
                    .GetComponentsInChildren<MeshRenderer>()
                    .Where(renderer => renderer.transform.parent.GetComponent<Rigidbody>() == part && !renderer.material.shader.name.Contains("Transparent"))
                    .Select(renderer => renderer.gameObject).ToArray(), bakedMaterial);
            }
           

            Debug.Log("--- End composing BIKE mesh... Total time = " + (System.DateTime.Now - startTimeStamp).TotalSeconds);
        }

		void OnGhost ()
		{
			if (_ghostMaterial) {
				foreach (var renderer in GetComponentsInChildren<Renderer>()) {
				 // Particle renderers keep their materials, and nothing changes when no ghost
				 // material is set.
				 if (!(renderer is ParticleRenderer))
					renderer.material = _ghostMaterial;
				}
			}
		}
	}

}
