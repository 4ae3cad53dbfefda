/*
 * A login with no outside service: Login only marks the player logged in, the player name is the
 * device name, and the avatar comes from the "Def" Defaults asset.
 */
using System;
using UnityEngine;

namespace Vellatix.Social
{
	public class DefaultSocial : SocialBase
	{
		bool _loggedIn;

		public override bool isLoggedIn
		{
			get { return _loggedIn; }
		}

		public override string playerName
		{
			get { return SystemInfo.deviceName; }
		}

		public override void Login()
		{
			_loggedIn = true;
			OnLoggedIn();
		}

		public override void GetAvatar(Action<Texture2D> completed)
		{
			completed(Assets.GetItem<Defaults>("Def").GetAvatar(SocialManager.instance.ids));
		}
	}
}
