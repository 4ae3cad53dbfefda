/*
 * Describes a bike and its parts; a bike's part list is rebuilt on every access. Its Descriptor
 * keeps at most one active part per MotoPartType and starts from the bought parts. It totals the
 * coin and fame prices of the unbought ones and builds a Moto from the bike's prefab with those
 * parts fitted.
 */
using System.Collections.Generic;
using Vellatix.Json;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
	/// <summary>
	/// A bike: its prefab is the "prefab" resource, its parts are the MotoPartInfo assets naming it.
	/// </summary>
	public class MotoInfo : ShopAsset
	{
		public bool hidden;
		public List<BetInfo> bets;

		public List<MotoPartInfo> parts { get { return Assets.GetItems<MotoPartInfo>().Where(part => part.moto == this).ToList(); } }

		/// <summary>
		/// A fresh descriptor is made each time; if two bought parts share a type, the later one in
		/// parts wins.
		/// </summary>
		public IEnumerable<MotoPartInfo> lastBoughtParts { get { return new Descriptor(this).activeParts; } }

		public static MotoInfo GetDefault()
		{
			return GetFree<MotoInfo>();
		}

		public class Descriptor : PartsDescriptor<MotoInfo, MotoPartInfo>
		{
			public Descriptor(MotoInfo info)
				: base(info, info.parts.FindAll(part => part.isBought))
			{
			}

			public Descriptor(JsonHash hash)
				: base(hash)
			{
			}

			Descriptor(MotoInfo info, IEnumerable<MotoPartInfo> parts)
				: base(info, parts)
			{
			}

			protected override Asset TypeOf(MotoPartInfo part)
			{
				return part.type;
			}

			public Descriptor Clone()
			{
				// The clone gets its own part map, so setting parts on it leaves this one as it
				// is.
				return new Descriptor(info, activeParts);
			}

			public IEnumerable<MotoPartInfo> GetNewParts()
			{
				return activeParts.Where(part => !part.isBought);
			}

			public int CalculateParts()
			{
				int sum = 0;
				// Sums only unbought parts: active parts at 100 (bought), 200 and 50 coins give
				// 250.
				foreach (var part in GetNewParts())
				{
					sum += part.priceCoins;
				}
				return sum;
			}

			public int CalculatePartsFame()
			{
				int sum = 0;
				foreach (var part in GetNewParts())
				{
					sum += part.priceFame;
				}
				return sum;
			}

			public int GetBikePrice()
			{
				return info.isBought ? 0 : info.priceCoins;
			}

			public Moto CreateMoto()
			{
				var moto = AssetResource.Create(info, "prefab").GetComponent<Moto>();
				moto.GetComponent<MotoSkin>().SetParts(activeParts, null, false);
				return moto;
			}
		}
	}

	public class MotoPartInfo : ShopAsset
	{
		public MotoInfo moto;
		[SerializeField]
		MotoPartType _type;

		public MotoPartType type { get { return _type; } }

		public MotoPartInfo next;
		public bool isUpgrade;
	}

	public class HalloweenMotoPartInfo : MotoPartInfo
	{
	}

	public class ChristmasMotoPartInfo : MotoPartInfo
	{
	}

	public class ValentineMotoPartInfo : MotoPartInfo
	{
	}

	public class PatrickMotoPartInfo : MotoPartInfo
	{
	}

	public class RusMotoPartInfo : MotoPartInfo
	{
	}
}
