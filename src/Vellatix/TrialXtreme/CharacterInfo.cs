/*
 * Defines rider assets and their customizable parts. A rider finds its parts by scanning every
 * CharacterPartInfo whose character is that rider. Its nested Descriptor chooses one set of those
 * parts: the bought ones, or, for the offline default, those that cost neither coins nor fame. It
 * then instantiates the rider's prefab and applies the chosen parts to the CharacterSkin on it.
 * The seasonal part subclasses and the two marker asset types add no members.
 */
using System;
using System.Collections.Generic;
using Vellatix.Json;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
	/// <summary>
	/// A rider: its "prefab" resource holds Character and CharacterSkin, its "ragdoll" the ragdoll.
	/// </summary>
	public class CharacterInfo : ShopAsset
	{
		public int stars;

		/// <summary>
		/// A rider counts as unlocked exactly when it is bought.
		/// </summary>
		public bool isUnlocked { get { return isBought; } }

		public int levelCups { get { return this.ProfileGetInt("levelCups"); } }

		public static CharacterInfo GetDefault()
		{
			return GetFree<CharacterInfo>();
		}

		IEnumerable<CharacterPartInfo> GetParts(Func<CharacterPartInfo, bool> match)
		{
			return Assets.GetItems<CharacterPartInfo>().Where(part => part.character == this && match(part));
		}

		public class Descriptor : PartsDescriptor<CharacterInfo, CharacterPartInfo>
		{
			public Texture icon;

			public Descriptor(CharacterInfo info)
				: base(info, info.GetParts(part => part.isBought))
			{
			}

			public Descriptor(JsonHash hash)
				: base(hash)
			{
			}

			Descriptor(CharacterInfo info, IEnumerable<CharacterPartInfo> parts)
				: base(info, parts)
			{
			}

			public static Descriptor GetDefaultOfflineDescriptor(CharacterInfo info)
			{
				// A part is free when both its coin price and its fame price are zero or less.
				return new Descriptor(info, info.GetParts(part => part.priceCoins <= 0 && part.priceFame <= 0));
			}

			protected override Asset TypeOf(CharacterPartInfo part)
			{
				return part.type;
			}

			public CharacterSkin CreateCharacter()
			{
				// The prefab resource must carry a CharacterSkin, or the next line throws a
				// NullReferenceException.
				var skin = AssetResource.Create(info, "prefab").GetComponent<CharacterSkin>();
				skin.info = info;
				// The skin keys parts by type, so when activeParts holds several parts of one
				// type, the last of them is the one worn.
				skin.SetParts(activeParts);
				return skin;
			}

			public Character CreateRider()
			{
				return CreateCharacter().GetComponent<Character>();
			}
		}
	}

	public class CharacterPartInfo : ShopAsset
	{
		public CharacterInfo character;
		[SerializeField]
		CharacterPartType _type;

		public CharacterPartType type { get { return _type; } }

		public CharacterShopCategory cat;
		public bool available = true;
	}

	public class HalloweenCharacterPartInfo : CharacterPartInfo
	{
	}

	public class ChristmasCharacterPartInfo : CharacterPartInfo
	{
	}

	public class ValentineCharacterPartInfo : CharacterPartInfo
	{
	}

	public class PatrickCharacterPartInfo : CharacterPartInfo
	{
	}

	public class RusCharacterPartInfo : CharacterPartInfo
	{
	}

	public class CharacterPartType : Asset
	{
	}

	public class CharacterShopCategory : Asset
	{
	}
}
