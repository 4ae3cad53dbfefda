/*
 * A text entry box. Init fills the title, message and starting text, and the Ok and Cancel
 * handlers raise static events, with Ok passing the current input text. The events are static, so
 * every subscriber hears every box.
 */
using System;
using UnityEngine;

namespace Vellatix.Gui
{
	public class UIContextInputBox : MonoBehaviour
	{
		public static event Action<string> enterTextComplete;
		public static event Action enterTextCancel;

		[SerializeField]
		private UILabel _title;

		[SerializeField]
		private UILabel _message;

		[SerializeField]
		private UIInput _input;

		public void Init(string title, string message, string initialText)
		{
			_title.text = title;
			_message.text = message;
			_input.value = initialText;
		}

		public void G_Ok()
		{
			if (enterTextComplete != null)
			{
				enterTextComplete(_input.value);
			}
		}

		public void G_Cancel()
		{
			if (enterTextCancel != null)
			{
				enterTextCancel();
			}
		}
	}
}
