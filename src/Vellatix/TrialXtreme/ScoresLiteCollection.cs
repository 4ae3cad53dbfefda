/*
 * Keeps scores ordered by time through ArrayUtils.SortToList and filters them by level on demand.
 */
using System.Collections.Generic;



namespace Vellatix.TrialXtreme
{
	public class ScoresLiteCollection
	{
		List<ScoreLite>  _list;
		public ScoresLiteCollection(IEnumerable<ScoreLite>  scores)
		{
			_list = ArrayUtils.SortToList(scores, s => s.time);
		}

		public IEnumerable<ScoreLite>  GetScores(LevelInfo level)
		{
			return _list.Where(s => s.level == level);
		}
	}
}
