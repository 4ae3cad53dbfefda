/*
 * Holds the rider's worn parts, at most one per part type, and can copy them along with its info
 * to another skin.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
	/// <summary>
	/// The rider's look: the worn part of each part type.
	/// </summary>
	public class CharacterSkin : MonoBehaviour
	{
		public bool bakeSkinMesh;
		public CharacterInfo info;

		/// <summary>
		/// Keyed by part type, so setting a second part of the same type replaces the first.
		/// </summary>
		readonly Dictionary<CharacterPartType, CharacterPartInfo> _parts = new Dictionary<CharacterPartType, CharacterPartInfo>();

		public CharacterInfo characterInfo { get { return info; } }

		public void SetPart(CharacterPartInfo part)
		{
			_parts[part.type] = part;
		}

		public void SetParts(IEnumerable<CharacterPartInfo> parts)
		{
			foreach (var part in parts)
			{
				SetPart(part);
			}
		}

		/// <summary>
		/// Copying adds to the target's parts without clearing them, so target parts of types that
		/// are absent here remain.
		/// </summary>
		public void CopyTo(CharacterSkin skin)
		{
			skin.info = info;
			skin.SetParts(_parts.Values);
		}
	}
}
