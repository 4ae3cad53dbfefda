using UnityEngine;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{
	/// <summary>
	/// Contests screen: lists the live contests; a shower's response is marked done once the list has come.
	/// </summary>
	public class UIContests : MonoBehaviour
	{
		[SerializeField]
		private UIList _list;

		private void OnShowArgs(ServerResponse response)
		{
			GameServer.GetContests(contests =>
			{
				response.done = true;
				if (this)
				{
					_list.UpdateList(contests);
				}
			});
		}

		private void OnShow()
		{
			UI.instance.ExecuteInFade(() =>
			{
				var response = new ServerResponse { done = false };
				OnShowArgs(response);
				return response;
			});
		}
	}
}
