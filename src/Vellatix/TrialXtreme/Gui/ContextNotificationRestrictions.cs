/*
 * Holds four notices telling the player an entry requirement is not met: fame, league, level cups
 * and stars. Each Init first fills its own widget from arg. It then clones the shared
 * unified-message template under this object's parent and moves this object inside the clone.
 * Finally it initialises the clone with a localized reason, an action button, a back button, the
 * frame and the answer handler.
 */
using System;
using Vellatix.Gui;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
	public class ContextNotificationFameRestriction: UIContextNotificationBase
	{		
        [SerializeField]
        private UIContextUnifiedMessage _contextMessageSource;
        [SerializeField]
        private UILabel _cupsLabel;
        private UIContextUnifiedMessage _contextNotification;
		
		public override void Init(UIFrame frame, Action<bool> answerHandler, object arg)
		{
			// arg must be a boxed int holding the fame needed. The value only fills _cupsLabel and
			// does not change the message text.
			int fame = (int)arg;
			_cupsLabel.text = string.Format("{0}", StringUtils.FormatPrice(fame));
			_contextNotification = _contextMessageSource.Clone(transform.parent);
			_contextNotification.transform.ResetPRS();
			transform.parent = _contextNotification.transform;
			
			_contextNotification.Init (frame, answerHandler,
			                           LanguageUtils.Localize("restrictionMessage_needFame"),LanguageUtils.Localize("restrictionMessage_playTournament"), LanguageUtils.Localize("back"), false);
		}
	}
	
	public class ContextNotificationLeagueRestriction: UIContextNotificationBase
	{		
        [SerializeField]
        private UILeagueIcon _leagueIcon;
        [SerializeField]
        private UIContextUnifiedMessage _contextMessageSource;
        private UIContextUnifiedMessage _contextNotification;
		
		public override void Init(UIFrame frame, Action<bool> answerHandler, object arg)
		{
            // arg must be a LeagueInfo; a null or other type leaves league null, and the next line
            // then throws. The league's name is also inserted into the localized message below.
            LeagueInfo league = arg as LeagueInfo;
			_leagueIcon.Init(league, 0, league.rating, league.levelCups);
			_contextNotification = _contextMessageSource.Clone(transform.parent);
			_contextNotification.transform.ResetPRS();
			transform.parent = _contextNotification.transform;
			
			_contextNotification.Init (frame, answerHandler,
			                           LanguageUtils.Localize("restrictionMessage_needLeague", league.GetName()),LanguageUtils.Localize("restrictionMessage_playKnockout"), LanguageUtils.Localize("back"), false);
		}
	}

    public class ContextNotificationLevelCupsRestriction : UIContextNotificationBase
	{		
        [SerializeField]
        private UIContextUnifiedMessage _contextMessageSource;
        [SerializeField]
        private UILabel _cupsLabel;
        private UIContextUnifiedMessage _contextNotification;
		
		public override void Init(UIFrame frame, Action<bool> answerHandler, object arg)
		{
			int cupsRestriction = (int)arg;
			// Shows current against required. For example, Config.levelCups 120 and a requirement
			// of 300 give "120/" followed by the formatted 300; only the required count goes
			// through FormatPrice.
			_cupsLabel.text = string.Format("{0}/{1}", Config.levelCups, StringUtils.FormatPrice(cupsRestriction));
			_contextNotification = _contextMessageSource.Clone(transform.parent);
			_contextNotification.transform.ResetPRS();
			transform.parent = _contextNotification.transform;
			
			_contextNotification.Init (frame, answerHandler,
			                           LanguageUtils.Localize("restrictionMessage_needLevelPoints"), LanguageUtils.Localize("Play"), LanguageUtils.Localize("back"), false);
		}
	}
	
	public class ContextNotificationStarsRestriction : UIContextNotificationBase
	{		
        [SerializeField]
        private UIContextUnifiedMessage _contextMessageSource;
        [SerializeField]
        private UILabel _starsLabel;
        private UIContextUnifiedMessage _contextNotification;
		
		public override void Init(UIFrame frame, Action<bool> answerHandler, object arg)
		{
            int starsRestriction = (int)arg;
			// Uses the same current/required layout, with Package.totalStarsDoneCount as the
			// current count; arg must be a boxed int.
			_starsLabel.text = string.Format("{0}/{1}", Package.totalStarsDoneCount, StringUtils.FormatPrice(starsRestriction));
			_contextNotification = _contextMessageSource.Clone(transform.parent);
			_contextNotification.transform.ResetPRS();
			transform.parent = _contextNotification.transform;
			
			_contextNotification.Init (frame, answerHandler, 
                                       LanguageUtils.Localize("restrictionMessage_needStars"), LanguageUtils.Localize("Play"), LanguageUtils.Localize("back"), false);
		}
	}
}
