// Stand-in for UnityEngine.SocialPlatforms: the social interfaces that the Google Play Games stand-in answers with.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		IUserProfile[] friends { get; }
		void LoadFriends(Action<bool> callback);
	}

	public interface IAchievement
	{
		string id { get; }
	}
}
