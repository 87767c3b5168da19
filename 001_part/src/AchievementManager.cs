/*
 * Reports achievements and scores to Game Center when it is available and the player is signed in,
 * and can create a single AchievementManager object on demand.
 */
using UnityEngine;

public class AchievementManager : MonoBehaviour {
	
	private static AchievementManager main;

	public static int MouseInTheHouseLadderPlatform = 7;
	public static int EggtraordinaryLadderPlatform = 16;
	public static int OnTopoftheWorldLadderPlatform = 21;

	public static void LogAchievement(string achievementId){
		Debug.Log("LOGGED ACHIEVEMENT: " + achievementId);
		if(GameCenterBinding.isGameCenterAvailable() && GameCenterBinding.isPlayerAuthenticated() &&
			PlayerPrefs.GetInt("CompletedAchievement" + achievementId, 0) == 0){
			GameCenterBinding.reportAchievement(achievementId, 100);
			GameCenterBinding.showCompletionBannerForAchievements();
			PlayerPrefs.SetInt("CompletedAchievement" + achievementId, 1);
		}
	}
	
	public static void ReportScore(int score){
		Debug.Log("REPORTED HIGHSCORE TO GAMECENTER: " + score);
		if(GameCenterBinding.isGameCenterAvailable() && GameCenterBinding.isPlayerAuthenticated()){
			GameCenterBinding.reportScore(score,"com.zalrizo.zombiehighdive.friendmodeleaderboard");
		}
	}
	
	private static void CreateAchievementManagerIfNonExistent(){
		
		// Unity's bool conversion treats a destroyed manager as missing, so a new one is made in
		// that case.
		if(main){
			return;
		}
		
		GameObject amgo = new GameObject("AchievementManager");
		main = amgo.AddComponent<AchievementManager>();

	}
	
}
