/*
 * A yes/no message box. Init fills the text and the button labels, and hides the cancel button
 * when single is true. Either answer reactivates the frame it was opened over and shows that
 * frame's context panels again, then removes the box and passes true for yes or false for no to
 * the handler.
 */
using System;
using UnityEngine;

namespace Vellatix.Gui
{
	public class UIContextUnifiedMessage : MonoBehaviour
	{
		[SerializeField]
		private UILabel _text;

		[SerializeField]
		private UILabel _okText;

		[SerializeField]
		private UILabel _cancelText;

		[SerializeField]
		private GameObject _cancelButton;

		private UIFrame _frame;
		private Action<bool> _answerHandler;

		public void Init(UIFrame frame, Action<bool> answerHandler, string text, bool single)
		{
			// The default button labels are the localized "yes" and "no".
			Init(frame, answerHandler, text, "yes".Localize(), "no".Localize(), single);
		}

		public void Init(UIFrame frame, Action<bool> answerHandler, string text, string okText, string cancelText, bool single)
		{
			_frame = frame;
			_answerHandler = answerHandler;
			SetText(_text, text);
			SetText(_okText, okText);
			SetText(_cancelText, cancelText);
			_cancelButton.SetActive(!single);
		}

		static void SetText(UILabel label, string text)
		{
			// Null or empty text leaves the label's existing text in place.
			if (!string.IsNullOrEmpty(text))
			{
				label.text = text;
			}
		}

		public void G_Yes()
		{
			HandleAnswer(true);
		}

		public void G_No()
		{
			HandleAnswer(false);
		}

		void HandleAnswer(bool ok)
		{
			if (_frame)
			{
				_frame.gameObject.SetActive(true);
				_frame.ShowContext(true);
			}
			// Destroy takes effect only at the end of the frame, so the box is deactivated first
			// and is already hidden when the handler runs.
			gameObject.SetActive(false);
			Destroy(gameObject);
			if (_answerHandler != null)
			{
				_answerHandler(ok);
			}
		}
	}
}
