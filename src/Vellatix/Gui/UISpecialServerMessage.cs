/*
 * A message with text and a sprite. Either answer hides and destroys the box, then passes true or
 * false to the handler if one was given.
 */
using System;
using UnityEngine;

namespace Vellatix.Gui
{
	public class UISpecialServerMessage : MonoBehaviour
	{
		[SerializeField]
		private UILabel _text;

		[SerializeField]
		private UISprite _image;

		private Action<bool> _answerHandler;

		public void Init(Action<bool> answerHandler, string text, string imageName)
		{
			_answerHandler = answerHandler;
			_text.text = text;
			_image.spriteName = imageName;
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
			gameObject.SetActive(false);
			Destroy(gameObject);
			if (_answerHandler != null)
			{
				_answerHandler(ok);
			}
		}
	}
}
