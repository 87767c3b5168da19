/*
 * Tracks the friend-mode win streak, a percentage added to a passed dive's raw score, and shows it
 * with child sprites whose names are integers. friendModeBonusLevels caps the streak by player
 * level. IncrementWinStreak steps the streak up, and WarnWinStreak marks it at risk with blinking
 * red lights. CommitWinStreakForDive drops the streak to 1 unless that warning was cleared first.
 * A bought boost lifts the cap to the top value for an hour, and the streak is saved in
 * PlayerPrefs. CalculateScoreBonus reads the instance through main, which is set in Awake.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class FriendModeWinStreak : MonoBehaviour {
	
	public static FriendModeWinStreak main;

	public static int boostModeUnlockLevel = 7;
	
	public int currentWinStreak = 1; // Default is minimum winstreak, 1
	
	public GameObject greenLights;
	public GameObject neutralLights;
	public GameObject redLights;
	public GameObject percentages;
	
	public AudioClip redLightBlinking;
	
	bool incrementedWinStreak = false;
	bool inWarningState = false;
	public bool winStreakLost = false;
	/// <summary>
	/// Maps a player level threshold to the highest streak that level allows, and GetWinStreakBonus
	/// uses the entry with the largest key not above the level. Neutral light sprites must be named
	/// after these keys, because UnlockAvailableLevels looks the table up by sprite name.
	/// </summary>
	private static Dictionary<int, int> friendModeBonusLevels = new Dictionary<int, int>(){
		{50, 15},
		{32, 12},
		{17, 10},
		{9, 8},
		{5, 6},
		{0, 4},
		{-1, 2}
	};
	
	/// <summary>
	/// Maps a friend count to the boost price once the free first boost is used, so more friends
	/// give a lower price.
	/// </summary>
	private static Dictionary<int, int> friendModeBoostBonusPrices = new Dictionary<int, int>(){
		{30, 4},
		{20, 6},
		{12, 8},
		{8, 10},
		{5, 12},
		{0, 14}
	};
	
	public bool winStreakIncremented = false;
	
	void Awake () {
		main = this;
	}

	void Update () {
		// Runs each frame: when not boosted and the streak is above the level cap, as after a
		// boost ends, the streak is cut to the cap and saved.
		if(!IsWinStreakBoosted() && currentWinStreak > GetWinStreakBonus(Score.level)){
			UnlockAvailableLevels();
			currentWinStreak = GetWinStreakBonus(Score.level);
			SaveWinStreak();
			HideSprites(redLights);
			SetWinStreak(greenLights);
		}
	}
	
	// Use this for initialization
	void Start () {
		// Destroy takes effect at the end of the frame, so the rest of Start still runs outside
		// friend mode.
		if(CompetitionSequenceBase.current.modeType != CompetitionMode.Friend){
			Destroy(gameObject);
		}
		
		currentWinStreak = PlayerPrefs.GetInt("CurrentFriendDiveWinStreak", 1);
		HideSprites(greenLights);
		HideSprites(redLights);
		UnlockAvailableLevels();
		SetWinStreak(greenLights);
	}
	
	public void IncrementWinStreak(){
		// A maxed streak is left as it is, and a pending warning is not cleared by this call.
		if(IsWinStreakMaxed()){
			return;
		}

		StopAllCoroutines();
		
		inWarningState = false;
		winStreakIncremented = true;
		
		currentWinStreak = GetNextWinStreak();
		
		HideSprites(redLights);
		SetWinStreak(greenLights);
	}
	
	public void CommitWinStreakForDive(){
		// A warning still set here means no IncrementWinStreak or ResetWinStreak followed
		// WarnWinStreak, so the streak is lost before the lights are reset.
		if(inWarningState){
			LoseWinStreak();
		}
		
		StopAllCoroutines();
		
		inWarningState = false;
		winStreakIncremented = false;
		
		HideSprites(redLights);
		SetWinStreak(greenLights);
	}
	
	public void ResetWinStreak(){
		StopAllCoroutines();
		
		inWarningState = false;
		winStreakIncremented = false;
		
		HideSprites(redLights);
		SetWinStreak(greenLights);
	}
	
	public void WarnWinStreak(){
		inWarningState = true;
		HideSprites(greenLights);
		SetWinStreak(redLights);
	}
	
	bool SetWinStreak(GameObject lights, bool unsetLastIcon = false){
		if(lights == null){
			return false;
		}
		
		bool playSound = false;
		
		foreach(tk2dSprite spr in lights.transform.GetComponentsInChildren<tk2dSprite>(true)){
			int level = int.Parse(spr.name);
			
			// && binds before ||, so a sprite is lit when its number is at most the streak, or
			// strictly below it with unsetLastIcon. With a streak of 6, sprites named 2, 4 and 6
			// light, or only 2 and 4 with unsetLastIcon.
			if(!unsetLastIcon && level <= currentWinStreak || unsetLastIcon && level < currentWinStreak){
				if(SetSpriteVisibility(spr, true)){
					playSound = true;
				}
				
				if(inWarningState){
					gameObject.active = true;
					StartCoroutine(BlinkSprite(spr));
				}
			}
			else{
				SetSpriteVisibility(spr, false);
			}
		}
		
		return playSound;
	}
	
	public void LoseWinStreak(){
		Debug.Log("LOSING WIN STREAK" + currentWinStreak);
		StopAllCoroutines();
		
		inWarningState = false;
		winStreakIncremented = false;
		audio.Stop();
		
		HideSprites(redLights);
		HideSprites(greenLights);
		// The red lights are drawn before the reset to 1, so they show the streak just lost, and
		// with the warning cleared they do not blink.
		SetWinStreak(redLights);
		
		currentWinStreak = 1;
		SaveWinStreak();
	}
	
	public void SaveWinStreak(){
		Debug.Log("SAVING WIN STREAK" + currentWinStreak);
		PlayerPrefs.SetInt("CurrentFriendDiveWinStreak", currentWinStreak);
	}
	
	void UnlockAvailableLevels(){
		int highestBonus = 0;
		foreach(tk2dSprite spr in neutralLights.transform.GetComponentsInChildren<tk2dSprite>(true)){
			int level = int.Parse(spr.name);
			// A boost lights every neutral sprite whatever the level. At level 10, sprites named
			// -1, 0, 5 and 9 light, highestBonus becomes 8, and percentage sprites named up to 8
			// are shown.
			if(Score.level >= level || IsWinStreakBoosted()){
				if(friendModeBonusLevels[level] > highestBonus){
					highestBonus = friendModeBonusLevels[level];
				}
				
				SetSpriteVisibility(spr, true);
			}
			else{
				SetSpriteVisibility(spr, false);
			}
		}
		
		foreach(tk2dSprite spr in percentages.transform.GetComponentsInChildren<tk2dSprite>(true)){
			int level = int.Parse(spr.name);
			if(level <= highestBonus){
				SetSpriteVisibility(spr, true);
			}
			else{
				SetSpriteVisibility(spr, false);
			}
		}
	}
	
	void HideSprites(GameObject lights){
		if(lights == null){
			return;
		}
		
		foreach(tk2dSprite spr in lights.transform.GetComponentsInChildren<tk2dSprite>(true)){
			SetSpriteVisibility(spr, false);
		}
	}
	
	bool SetSpriteVisibility(tk2dSprite spr, bool vis){
		bool playSound = false;
		// Reports a change only when the alpha crosses zero, but the alpha is set to exactly 1 or
		// 0 either way.
		if(vis && spr.color.a <= 0 || !vis && spr.color.a > 0){
			playSound = true;
		}
		
		Color c = spr.color;
		c.a = vis ? 1 : 0;
		spr.color = c;
		
		return playSound;
	}
	
	public static bool IsBoostModeUnlockLevel(int level){
		if(level == boostModeUnlockLevel){
			return true;
		}
		
		return false;
	}
	
	public static bool IsWinStreakLevel(int level){
		if(friendModeBonusLevels.ContainsKey(level)){
			return true;
		}
		
		return false;
	}
	
	public static int GetWinStreakBonus(int level){
		var winLevels = friendModeBonusLevels.Keys.ToList();
		winLevels.Sort();
		// Level 10 walks the sorted keys -1, 0, 5, 9, 17, 32, 50 and last matches 9, returning 8.
		// Below -1 no key matches, so the starting key 0 gives 4.
		int targetLevel = 0;
		foreach(int lvl in winLevels){
			if(level >= lvl){
				targetLevel = lvl;
			}
		}
		
		return friendModeBonusLevels[targetLevel];
	}
	
	public static int CalculateScoreBonus(ScoreData scoreData){
		if(!scoreData.WasJumpPassed()){
			return 0;
		}
		
		// With a streak of 8 and a raw score of 1000, the bonus is RoundToInt(80) = 80; a streak
		// of 1 adds nothing.
		if(main.currentWinStreak > 1){
			return Mathf.RoundToInt(scoreData.rawScore * (main.currentWinStreak / 100f));
		}
		
		return 0;
	}
	
	public static int GetNextWinStreakLevel(int level){
		var winLevels = friendModeBonusLevels.Keys.ToList();
		winLevels.Sort();
		foreach(int lvl in winLevels){
			if(level < lvl){
				return lvl;
			}
		}
		return Last(winLevels);
	}
	
	public int GetNextWinStreak(){
		var winStreaks = friendModeBonusLevels.Values.ToList();
		winStreaks.Sort();
		foreach(int streak in winStreaks){
			if(streak > currentWinStreak){
				return streak;
			}
		}
		// With no larger value, as at 15, this wraps to the smallest value, 2.
		return First(winStreaks);
	}
	
	public int GetPreviousWinStreak(){
		var winStreaks = friendModeBonusLevels.Values.ToList();
		winStreaks.Sort();
		winStreaks.Reverse();
		foreach(int streak in winStreaks){
			if(streak < currentWinStreak){
				return streak;
			}
		}
		return 1;
	}
	
	public bool IsWinStreakMaxed(){
		var winLevels = friendModeBonusLevels.Keys.ToList();
		winLevels.Sort();
		
		// While boosted, the cap is the value at the top key, 15; otherwise the level cap from
		// GetWinStreakBonus applies.
		if(IsWinStreakBoosted() && currentWinStreak < friendModeBonusLevels[Last(winLevels)]){
			return false;
		}
		
		if(GetWinStreakBonus(Score.level) <= currentWinStreak){
			return true;
		}
		
		return false;
	}
	
	public bool IsWinModeLit(){
		foreach(tk2dSprite spr in greenLights.transform.GetComponentsInChildren<tk2dSprite>(true)){
			if(spr.color.a > 0){
				return true;
			}
		}
		return false;
	}
	
	public bool IsNewestIconLit(){
		foreach(tk2dSprite spr in greenLights.transform.GetComponentsInChildren<tk2dSprite>(true)){
			if(spr.color.a > 0 && spr.name.Equals(currentWinStreak.ToString())){
				return true;
			}
		}
		
		return false;
	}
	
	IEnumerator BlinkSprite(tk2dSprite spr){
		while(inWarningState){
			// Each cycle hides the sprite after 0.5 s and shows it again 0.5 s later, replaying
			// the blink clip. Each lit red sprite runs its own loop until the flag clears or the
			// coroutines are stopped.
			yield return new WaitForSeconds(0.5f);
			SetSpriteVisibility(spr, false);
			audio.clip = redLightBlinking;
			audio.Stop();
			
			yield return new WaitForSeconds(0.5f);
			SetSpriteVisibility(spr, true);
			audio.clip = redLightBlinking;
			audio.Play();
		}
		
		yield break;
	}
	
	public void BoostWinStreak(){
		// This flag makes IsBoostFree false for all later boosts. The purchase time is stored as
		// whole seconds since the Unix epoch in an int.
		PlayerPrefs.SetInt("HasBoostedWinStreakBefore", 1);
		TimeSpan t = DateTime.UtcNow - new DateTime(1970, 1, 1);
		PlayerPrefs.SetInt("LatestWinStreakBoostPurchase", Convert.ToInt32(t.TotalSeconds));
		UnlockAvailableLevels();
		
		var winLevels = friendModeBonusLevels.Keys.ToList();
		winLevels.Sort();
		int targetLevel = Last(winLevels);
		
		StopAllCoroutines();
		
		inWarningState = false;
		winStreakIncremented = true;
		
		currentWinStreak = friendModeBonusLevels[targetLevel];
		SaveWinStreak();
		
		HideSprites(redLights);
		SetWinStreak(greenLights);
	}
	
	public bool IsWinStreakBoosted(){
		TimeSpan t = DateTime.UtcNow - new DateTime(1970, 1, 1);
		int currentTimestamp = Convert.ToInt32(t.TotalSeconds);
		
		int boostedTimestamp = PlayerPrefs.GetInt("LatestWinStreakBoostPurchase", 0);
		// The boost lasts 3600 seconds. A clock earlier than the stored time reads as not boosted,
		// and the default of 0 is long expired.
		int boostedTimeoutTimestamp = boostedTimestamp + 3600;
		
		if(currentTimestamp <= boostedTimeoutTimestamp && currentTimestamp >= boostedTimestamp){
			return true;
		}
		
		return false;
	}

	public string GetBoostTimeRemainingString(){
		
		int boostedTimestamp = PlayerPrefs.GetInt("LatestWinStreakBoostPurchase", 0);
		int boostedTimeoutTimestamp = boostedTimestamp + 3600;
		
		TimeSpan t = DateTime.UtcNow - new DateTime(1970, 1, 1);
		int currentTimestamp = Convert.ToInt32(t.TotalSeconds);
		
		TimeSpan timeRemaining = new TimeSpan(0, 0, (boostedTimeoutTimestamp-currentTimestamp));
		
		// Minutes and Seconds are components of the TimeSpan, so 125 seconds left gives 02:05.
		return string.Format("{0:00}:{1:00}", timeRemaining.Minutes, timeRemaining.Seconds);
		
	}
	
	public bool IsBoostFree(){
		if(PlayerPrefs.GetInt("HasBoostedWinStreakBefore", 0) == 0){
			return true;
		}
		return false;
	}
	
	public int GetBoostStreakPrice(){
		if(IsBoostFree()){
			return 0;
		}
		
		if(FacebookLeaderboard.main != null){
			var priceLevels = friendModeBoostBonusPrices.Keys.ToList();
			// The keys are walked unsorted, in dictionary enumeration order, and the first key the
			// friend count reaches sets the price. When nothing matches or there is no
			// leaderboard, the last value in enumeration order is returned.
			foreach(int friendCount in priceLevels){
			   if(FacebookLeaderboard.main.GetNumFriends() >= friendCount){
					return friendModeBoostBonusPrices[friendCount];
				}
			}
		}
		
		var prices = friendModeBoostBonusPrices.Values.ToList();
		return Last(prices);
	}
	
	public int GetNextFriendRecruitmentTarget(){
		var priceLevels = friendModeBoostBonusPrices.Keys.ToList();
		priceLevels.Sort();
		if(FacebookLeaderboard.main != null){
			foreach(int friendCount in priceLevels){
			   // The keys are sorted ascending, so this gives the smallest friend count still
			   // above the current one: 10 friends gives 12, and 30 or more gives 0.
			   if(FacebookLeaderboard.main.GetNumFriends() < friendCount){
					return friendCount;
				}
			}
		}
		
		return 0;
	}
	
	public int GetNumFriendsToNextLevel(){
		if(FacebookLeaderboard.main != null){
			int nextUnlock = GetNextFriendRecruitmentTarget();
			if(nextUnlock > 0){
				return GetNextFriendRecruitmentTarget() - FacebookLeaderboard.main.GetNumFriends();
			}
		}
		
		return 0;
	}
	
	public int GetNextUnlockableFriendBoostPriceBonus(){
		int nextTarget = GetNextFriendRecruitmentTarget();
		if(nextTarget > 0){
			return friendModeBoostBonusPrices[nextTarget];
		}
		
		return 0;
	}
	
	static int First(List<int> list){
		if(list.Count > 0){
			return list[0];
		}
		
		return 0;
	}
	
	static int Last(List<int> list){
		if(list.Count > 0){
			int index = list.Count-1;
			return list[index];
		}
		
		return 0;
	}
	
}
