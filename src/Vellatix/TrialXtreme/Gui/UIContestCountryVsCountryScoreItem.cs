/*
 * A contest score row that adds nothing to UIContestScoreItem.
 */
namespace Vellatix.TrialXtreme.Gui
{
	public class UIContestCountryVsCountryScoreItem : UIContestScoreItem
	{
	}
}
