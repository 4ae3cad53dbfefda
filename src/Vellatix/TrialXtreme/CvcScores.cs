/*
 * Groups the score lists and top counts of two contest sides with the viewer's score.
 */
using System.Collections.Generic;

namespace Vellatix.TrialXtreme
{
    public class CvcScores
    {
        public IEnumerable<ContestScore> scoresFirst; 
        public IEnumerable<ContestScore> scoresSecond;
        public int firstTop;
        public int secondTop;
        /// <summary>
        /// Null when the server sent no "myScore" child.
        /// </summary>
        public ContestScore myScore;
    }
}
