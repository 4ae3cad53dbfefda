/*
 * Describes one level as an asset: three star tasks plus optional unlock and style tasks, a bet,
 * an unlock charge and duel and prize fields. IMetaCoding.Encode writes the configuration.
 * EncodeProgress writes the player's progress, which the read-only properties fetch back through
 * Profile lookups keyed on this asset. Neighbouring levels, titles and play state come from the
 * owning package. The three task arrays are built lazily from whichever task fields are non-null
 * and then cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vellatix.Json;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
    public class LevelInfo : SceneInfo, IMetaCoding
    {
        public const int MaxLossesBeforeHelp = 5;

        public const int MaxMoneySpentBeforeFreeHelp = 15000;

        public Package package;

        public int order;

        [SerializeField]
        public Task _task1;

        [SerializeField]
        public Task _task2;

        [SerializeField]
        public Task _task3;

        public int bet = 1000;

        public int unlockChargeCoins = 2000;

        public Task unlockTask;

        public Task styleTask;

        private Task[] _allTasks;

        private Task[] _stars;

        private Task[] _starsAndStyle;

        public bool usedForDuels;

        public float chance;

        public int exchange;

        public int chestIndex;

        public int pumpkins;

        public bool level2017;

        /// <summary>
        /// Writes configuration only. order, pumpkins and level2017 are not included.
        /// </summary>
        void IMetaCoding.Encode(JsonHash hash)
        {
            hash.Set("package", package);
            hash.Set("task1", _task1);
            hash.Set("task2", _task2);
            hash.Set("task3", _task3);
            hash.Set("unlockTask", unlockTask);
            hash.Set("styleTask", styleTask);
            hash.Set("bet", bet);
            hash.Set("usedForDuels", usedForDuels);
            hash.Set("unlockChargeCoins", unlockChargeCoins);
            hash.Set("chance", chance);
            hash.Set("exchange", exchange);
            hash.Set("chestIndex", chestIndex);
        }

        /// <summary>
        /// Copies every LevelInfo asset and picks the one whose name equals the loaded scene name.
        /// First throws if no level matches.
        /// </summary>
        public static LevelInfo currentLevel => new List<LevelInfo>(Assets.GetItems<LevelInfo>()).Where(l => l.name == Application.loadedLevelName).First();

        /// <summary>
        /// Writes only true flags, so a locked level or an unfinished task adds no key. Keys come
        /// from ComposedKey on the level and on each task.
        /// </summary>
        public void EncodeProgress(JsonHash hash)
        {
            if (unlocked)
                hash.AddOrSet(ComposedKey("unlocked"), unlocked);
            foreach (var task in allTasks)
            {
                if (task != null && task.isCompleted)
                    hash.AddOrSet(task.ComposedKey("completed"), task.isCompleted);
            }
        }

        public string title => package.GetLevelTitle(this);

        /// <summary>
        /// For the first level IndexOf gives 0, so this looks up index -1 and returns null. A level
        /// missing from package.levels gets -1, which yields null here and the package's first
        /// level from nextLevel.
        /// </summary>
        public LevelInfo prevLevel => package.levels.ElementAtOrDefault(package.levels.IndexOf(this) - 1);

        public LevelInfo nextLevel => package.levels.ElementAtOrDefault(package.levels.IndexOf(this) + 1);

        /// <summary>
        /// True only when all of these hold: the level lies past the package's free
        /// openLevelsCount, it is not unlocked, a previous level exists and was not won, this level
        /// is not completed, and the package is not bought.
        /// </summary>
        public bool NeedComplelePrevious()
        {
            return package.levels.IndexOf(this) >= package.openLevelsCount && !unlocked && prevLevel != null &&
                   !prevLevel.wonRace && !isCompleted && !package.isBought;
        }

        public int points => Profile.ProfileGetInt(this, "points");

        public float time => Profile.ProfileGetSingle(this, "time");

        /// <summary>
        /// The cache is rebuilt whenever it holds fewer than 3 entries. With _task2 null, each
        /// access rebuilds a fresh 2-element array.
        /// </summary>
        public Task[] stars
        {
            get
            {
                if (_stars == null || _stars.Length < 3)
                {
                    var stars = new List<Task>(3);
                    if (_task1 != null)
                        stars.Add(_task1);
                    if (_task2 != null)
                        stars.Add(_task2);
                    if (_task3 != null)
                        stars.Add(_task3);
                    _stars = stars.ToArray();
                }
                return _stars;
            }
        }

        /// <summary>
        /// Same caching rule with a threshold of 4, so any null field makes every access rebuild.
        /// </summary>
        public Task[] starsAndStyle
        {
            get
            {
                if (_starsAndStyle == null || _starsAndStyle.Length < 4)
                {
                    var starsAndStyle = new List<Task>(4);
                    if (_task1 != null)
                        starsAndStyle.Add(_task1);
                    if (_task2 != null)
                        starsAndStyle.Add(_task2);
                    if (_task3 != null)
                        starsAndStyle.Add(_task3);
                    if (styleTask != null)
                        starsAndStyle.Add(styleTask);
                    _starsAndStyle = starsAndStyle.ToArray();
                }
                return _starsAndStyle;
            }
        }

        /// <summary>
        /// Threshold 5 covers all task fields. EncodeProgress iterates this array.
        /// </summary>
        public Task[] allTasks
        {
            get
            {
                if (_allTasks == null || _allTasks.Length < 5)
                {
                    var allTasks = new List<Task>(5);
                    if (_task1 != null)
                        allTasks.Add(_task1);
                    if (_task2 != null)
                        allTasks.Add(_task2);
                    if (_task3 != null)
                        allTasks.Add(_task3);
                    if (unlockTask != null)
                        allTasks.Add(unlockTask);
                    if (styleTask != null)
                        allTasks.Add(styleTask);
                    _allTasks = allTasks.ToArray();
                }
                return _allTasks;
            }
        }

        /// <summary>
        /// With the default bet of 1000 this is 3000.
        /// </summary>
        public int unlockPrice => bet * 3;

        /// <summary>
        /// A level counts as completed once a positive best time has been stored in the profile.
        /// </summary>
        public bool isCompleted => time > float.Epsilon;

        /// <summary>
        /// True while the unlock task is not done and the level is neither completed nor unlocked.
        /// </summary>
        public bool needCompleteTraining => !unlockTask.isCompleted && !isCompleted && !unlocked;

        public bool unlocked => Profile.ProfileGetBool(this, "unlocked");

        public bool gotCup => Profile.ProfileGetBool(this, "cup");

        public LevelPlayState playState => package.GetLevelState(this);

        public static string GetTitle(string levelName)
        {
            return Assets.GetItem<LevelInfo>(levelName).title;
        }

        public int timesStartedDuel
        {
            // Stored in Registry.settings under the level name plus "@started", defaulting to 0.
            get { return Registry.settings.GetInt(name + "@started", 0); }
            set
            {
                Registry.settings.Set(name + "@started", value);
                // Listeners are notified after the value is stored, so they read the new count.
                Messenger<LevelInfo>.Invoke(LevelActionEnum.TimesStartedChanged, this);
            }
        }

        public bool wonRace
        {
            get
            {
                // Only star tasks are searched, so a TaskFinishFirst placed in unlockTask or
                // styleTask never counts as a won race.
                var finishFirstTask = stars.FirstOrDefault(task => task is TaskFinishFirst);
                return finishFirstTask != null && finishFirstTask.isCompleted;
            }
        }

        public enum LevelActionEnum
        {
            TimesStartedChanged
        }

        public bool NeedPaidHelp()
        {
            return false;
        }

        public bool NeedFreeHelp()
        {
            return false;
        }
    }
}
