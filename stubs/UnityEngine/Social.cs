// Stand-in for Unity's Social API (Game Center on the device): the local player is the one of
// StandIn.GameCenter, so signing in or reporting through either is seen by both.
using System;
using System.Linq;
using StandIn;

namespace UnityEngine.SocialPlatforms
{
	public interface IAchievementDescription
	{
		string id { get; }
	}

	public interface IAchievement
	{
		string id { get; set; }
		double percentCompleted { get; set; }
		bool completed { get; }
	}

	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		sealed class LocalUser : ILocalUser
		{
			public bool authenticated { get { return GameCenter.SignedIn; } }

			public void Authenticate(Action<bool> callback)
			{
				GameCenter.SignedIn = true;
				if (callback != null) Engine.Later(() => callback(true));
			}
		}

		sealed class Achievement : IAchievement, IAchievementDescription
		{
			public string id { get; set; }
			public double percentCompleted { get; set; }
			public bool completed { get { return percentCompleted >= 100; } }
		}

		static readonly ILocalUser user = new LocalUser();

		public static ILocalUser localUser { get { return user; } }

		public static void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
		{
			IAchievementDescription[] all = GameCenter.Known.Select(id => new Achievement { id = id }).ToArray();
			Engine.Later(() => callback(all));
		}

		/// <summary>The achievements reported for the signed-in player; none when no one is signed in.</summary>
		public static void LoadAchievements(Action<IAchievement[]> callback)
		{
			IAchievement[] all = GameCenter.SignedIn ? GameCenter.Achievements.Select(p => new Achievement { id = p.Key, percentCompleted = p.Value }).ToArray() : new IAchievement[0];
			Engine.Later(() => callback(all));
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			bool recorded = GameCenter.Report(achievementID, progress);
			if (callback != null) Engine.Later(() => callback(recorded));
		}
	}
}
