using UnityEngine;

namespace Vellatix.TrialXtreme
{
	/// <summary>
	/// Achievement for winning a set number of duels in a row.
	/// </summary>
	public class WinInRowAchievementInfo : AchievementInfo
    {
        [SerializeField]
        private int _racesToWin;

        /// <summary>
        /// The streak length needed before the achievement is reported.
        /// </summary>
        public int racesToWin
        {
            get { return _racesToWin; }
        }

        public override IAchievementProgressListener InitListener()
        {
            return new WinInRowAchievementProgressListener(this);
        }
    }
}
