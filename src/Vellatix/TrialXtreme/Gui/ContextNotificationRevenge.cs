/*
 * Shows a revenge offer. It clones a unified message beside itself, reparents itself under that
 * clone and fills the clone with localized text naming the opponent and the formatted bet.
 */
using System;
using Vellatix.Gui;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
	/// <summary>
	/// Pop-up for a revenge challenge (arg: the Knockout), answered accept or decline.
	/// </summary>
	public class ContextNotificationRevenge : UIContextNotificationBase
	{
		[SerializeField]
		private UIContextUnifiedMessage _contextMessageSource;

		public override void Init(UIFrame frame, Action<bool> answerHandler, object arg)
		{
			// arg must be a Knockout; any other type makes this cast throw InvalidCastException.
			var knockout = (Knockout)arg;
			var message = _contextMessageSource.Clone(transform.parent);
			message.transform.ResetPRS();
			transform.parent = message.transform;
			message.Init(frame, answerHandler, LanguageUtils.Localize("Revenge_offerMessage", knockout.opponentName, StringUtils.FormatPrice(knockout.bet)),
				LanguageUtils.Localize("Revenge_accept"), LanguageUtils.Localize("Revenge_decline"), false);
		}
	}
}
