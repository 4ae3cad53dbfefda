/*
 * A text prompt run as a coroutine, with the entered text read afterwards.
 */
using System.Collections;

namespace Vellatix.Gui
{
	public interface IInputPrompt
	{
		IEnumerator ShowInputPrompt(string title, string message, string initialText);

		bool GetUserText(out string userText);
	}
}
