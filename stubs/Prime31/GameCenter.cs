// Stand-in for the Prime31 GameCenter plug-in: the local player signs in without credentials;
// achievements and scores are recorded in StandIn.GameCenter, shared with UnityEngine.Social.
using System.Collections.Generic;
using StandIn;

public static class GameCenterBinding
{
	public static bool isGameCenterAvailable() { return true; }

	public static bool isPlayerAuthenticated() { return GameCenter.SignedIn; }

	public static void authenticateLocalPlayer() { GameCenter.SignedIn = true; }

	public static void reportAchievement(string achievementId, float percentComplete) { GameCenter.Report(achievementId, percentComplete); }

	public static void showCompletionBannerForAchievements() { GameCenter.CompletionBanners++; }

	public static void reportScore(long score, string leaderboardId)
	{
		if (GameCenter.SignedIn) GameCenter.Scores.Add((leaderboardId, score));
	}

	public static void showAchievements() { GameCenter.AchievementBoardShows++; }
}

namespace StandIn
{
	/// <summary>The local player of Game Center and UnityEngine.Social, and what was reported for it.</summary>
	public static class GameCenter
	{
		public static bool SignedIn;
		/// <summary>Achievement id → percent complete (0-100), as reported while signed in.</summary>
		public static readonly Dictionary<string, double> Achievements = new Dictionary<string, double>();
		/// <summary>Ids that have descriptions: those registered and those reported.</summary>
		public static readonly List<string> Known = new List<string>();
		public static readonly List<(string leaderboard, long score)> Scores = new List<(string, long)>();
		public static int CompletionBanners;
		public static int AchievementBoardShows;

		static GameCenter()
		{
			Engine.Resetting += () =>
			{
				SignedIn = false;
				Achievements.Clear();
				Known.Clear();
				Scores.Clear();
				CompletionBanners = AchievementBoardShows = 0;
			};
		}

		/// <summary>Gives the achievement a description, as one set up for the game would have.</summary>
		public static void RegisterAchievement(string id)
		{
			if (!Known.Contains(id)) Known.Add(id);
		}

		internal static bool Report(string id, double percent)
		{
			if (!SignedIn) return false;
			RegisterAchievement(id);
			Achievements[id] = Achievements.TryGetValue(id, out double old) ? System.Math.Max(old, percent) : percent;
			return true;
		}
	}
}
