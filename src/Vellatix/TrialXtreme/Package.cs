/*
 * Gives a level pack its cached level list, purchase and unlock state, star progress, next visible
 * pack and per-level play state. It also provides static lookups and totals over all packs, and
 * the totals walk every pack, extra ones too.
 */
using System.Collections.Generic;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme
{
	/// <summary>
	/// A pack of levels: the LevelInfo assets naming it, in their order. A free pack is unlocked: past
	/// its first openLevelsCount levels each level needs the one before won, or an unlock. A locked
	/// pack must be bought for more than its open levels.
	/// </summary>
	public class Package : ShopAsset
	{
		public int openLevelsCount;
		public bool extra;
		public MotoInfo onlyForBike;
		public LevelInfo testDriveLevel;
		public UIFrameInfo levelsFrame;

		List<LevelInfo> _levels;

		public List<LevelInfo> levels
		{
			get
			{
				// Cached on first use, so LevelInfo assets added later are not seen by this pack.
				return _levels ?? (_levels = Assets.GetItems<LevelInfo>().Where(level => level.package == this).SortToList(level => level.order));
			}
		}

		public new bool isBought { get { return this.ProfileGetBool("bought"); } }

		/// <summary>
		/// A price of 0 or less counts as unlocked without buying.
		/// </summary>
		public bool isUnlocked { get { return priceCoins <= 0 || isBought; } }

		public int levelCups { get { return levels.Where(level => level.gotCup).Count(); } }

		public Package nextPack
		{
			get
			{
				var packs = allVisible;
				int index = packs.IndexOf(this);
				// An extra pack, which is not in allVisible, and the last visible pack both give
				// null.
				return index >= 0 && index + 1 < packs.Count ? packs[index + 1] : null;
			}
		}

		/// <summary>
		/// Stars of all levels, and stars won.
		/// </summary>
		public void GetProgress(out int total, out int units)
		{
			// Each star counts once in total; a level with 3 stars, 2 of them done, adds 3 and 2.
			total = units = 0;
			foreach (var level in levels)
			{
				foreach (var star in level.stars)
				{
					total++;
					if (star.isCompleted)
					{
						units++;
					}
				}
			}
		}

		public PackagePrize GetCurrentPrize()
		{
			// The first prize for this pack in asset order that isn't completed, or null once all
			// are.
			return Assets.GetItems<PackagePrize>().FirstOrDefault(prize => prize.package == this && !prize.IsCompleted);
		}

		public LevelPlayState GetLevelState(LevelInfo level)
		{
			// With openLevelsCount 3 in a locked pack, indexes 0 to 2 are checked as usual and
			// index 3 onward returns PackageNotBought.
			if (!isUnlocked && levels.IndexOf(level) >= openLevelsCount)
			{
				return LevelPlayState.PackageNotBought;
			}
			return level.NeedComplelePrevious() ? LevelPlayState.PrevNotBeaten : LevelPlayState.CanPlay;
		}

		public string GetLevelTitle(LevelInfo level)
		{
			// Levels are numbered from 1, so index 0 shows the pack title followed by 1.
			return GetString("title") + " " + (levels.IndexOf(level) + 1);
		}

		public static IEnumerable<Package> all { get { return Assets.GetItems<Package>(); } }

		public static List<Package> allVisible { get { return Select(pack => !pack.extra); } }

		public static List<Package> extraPackages { get { return Select(pack => pack.extra); } }

		/// <summary>
		/// onlyForBike is tested as a bool, so packs with a bike set match.
		/// </summary>
		public static List<Package> vehiclePackages { get { return Select(pack => pack.onlyForBike); } }

		static List<Package> Select(System.Func<Package, bool> match)
		{
			return all.Where(match).ToList();
		}

		public static int totalLevelsCount
		{
			get
			{
				int count = 0;
				foreach (var pack in all)
				{
					count += pack.levels.Count;
				}
				return count;
			}
		}

		public static int totalCompletedLevelsCount
		{
			get
			{
				int count = 0;
				foreach (var pack in all)
				{
					count += pack.levels.Where(level => level.isCompleted).Count();
				}
				return count;
			}
		}

		public static int totalStarsDoneCount
		{
			get
			{
				int count = 0;
				foreach (var pack in all)
				{
					int total, units;
					pack.GetProgress(out total, out units);
					count += units;
				}
				return count;
			}
		}
	}
}
