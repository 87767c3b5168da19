/*
 * Keeps player progress in PlayerPrefs: per-level jump scores and platform records, currencies, XP
 * and level, and a serialized table of the best ScoreData per level. Most values are properties
 * that read and write PlayerPrefs directly, keyed by the static currentLevel. Several of them lean
 * on CompetitionSequenceBase.current for the active sequence and start position. DisplayScore
 * builds a ScoreData, and CommitHighScore keeps it if it is better, saves the table and checks
 * achievements. Achievement data arrives asynchronously after a successful social login and is
 * held in static arrays.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;

/**
 * Stores jump scores, high scores, currencies (Biscuits and Cakes), player experience and level, and achievement progress.
 */
public class Score : MonoBehaviour
{
	public static Score main;
	public JumpResult lastJumpResult;
	
	/// <summary>
	/// Stored per level under "&lt;level&gt;_thisJumpRawScore" and read as 1 when unset. Setting it
	/// also raises the current start position's highestScoreOnJump whenever the new value is
	/// greater.
	/// </summary>
	public int thisJumpRawScore
	{
		get
		{
			return PlayerPrefs.GetInt(currentLevel + "_thisJumpRawScore",1);
		}
		set
		{
			PlayerPrefs.SetInt(currentLevel + "_thisJumpRawScore", value);
			
			if(!CompetitionSequenceBase.current)
			{
				Debug.LogError("CompetitionSequenceBase.current is null");
			}
			if(!CompetitionSequenceBase.current.currentStartPos)
			{
				Debug.LogError("CompetitionSequenceBase.current.currentStartPos is null; check for competition sequence setup errors (Jump From is not assigned)");
			}
			if(value > CompetitionSequenceBase.current.currentStartPos.highestScoreOnJump)
			{
				CompetitionSequenceBase.current.currentStartPos.highestScoreOnJump = value;
			}
		}
	}
	/// <summary>
	/// Persisted under "&lt;level&gt;.&lt;sequence name&gt;.bestTotalScore" through GetHighScore
	/// and SetHighScore, and reads as 0 when nothing is stored.
	/// </summary>
	public static int bestTotalScore
	{
		get
		{
			return GetHighScore(currentLevel, CompetitionSequenceBase.current.name);
		}
		set
		{
			Debug.Log("Setting New Record!");
			SetHighScore(currentLevel, CompetitionSequenceBase.current.name, value);
		}
	}
	private static int _highestPlatformInt = -1;
	private static string _highestPlatformLevel;
	
	public static int highestPlatformInt
	{
		get
		{
			// The value is read from PlayerPrefs once per level and cached; a negative cache means
			// it has not been read yet.
			if(_highestPlatformInt < 0 || _highestPlatformLevel != currentLevel)
			{
				_highestPlatformInt = PlayerPrefs.GetInt(currentLevel + "_highestPlatformInt");
				_highestPlatformLevel = currentLevel;
			}
			return _highestPlatformInt;
		}
		set
		{
			PlayerPrefs.SetInt(currentLevel + "_highestPlatformInt", value);
			_highestPlatformInt = value;
			_highestPlatformLevel = currentLevel;
		}
	}
	public static int currentTotalScore
	{
		get
		{
			return CompetitionSequenceBase.current.GetCurrentScore();
		}
	}
	public static string currentLevel = "Mine";
	public static string currentLevelDisplayedName = "Abandoned Mine";
	public string thisLevelName = "Mine";
	public bool thisIsALevel;
	public bool alwaysStartThisLevelFromFirstPlatform;
	public static bool needsToAdvanceLevelOnStart
	{
		get
		{
			return PlayerPrefs.GetInt("needsToAdvanceLevelOnStart") == 1;
		}
		set
		{
			PlayerPrefs.SetInt("needsToAdvanceLevelOnStart", value ? 1 : 0);
		}
	}

	public int minJudgeScore = 1;
	public int maxJudgeScore = 30;
	/// <summary>
	/// Maps needle angle to biscuits. Angles up to 178 give 0, then the keys give 10 at 206, 25 at
	/// 234 and 50 at 262, with values between keys following the curve's interpolation.
	/// </summary>
	public AnimationCurve biscuitRewardCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(178, 0), new Keyframe(206, 10), new Keyframe(234, 25), new Keyframe(262, 50));
	/// <summary>
	/// At angle 206 the curve gives 10, hasBiscuitBaker triples that to 30, and a platform
	/// multiplier of 1.5 makes 45. Fractions round up and negative results become 0.
	/// </summary>
	public int GetBiscuitReward(float needleAngle)
	{
		float reward = biscuitRewardCurve.Evaluate(needleAngle);
		if(hasBiscuitBaker)
		{
			reward *= 3;
		}
		reward *= CompetitionSequenceBase.current.currentCompetitionPlatform.biscuitRewardMultiplier;
		
		int ceilReward = Mathf.CeilToInt(reward);
			
		if(ceilReward < 0) { ceilReward = 0; }
		
		return ceilReward;
	}
	public ScoreRequirements levelReqs
	{
		get
		{
			return CompetitionSequenceBase.current.GetCurrentRequirements();
		}
	}
	private void Awake()
	{
		main = this;
		LoadHighScores();
	}
	/// <summary>
	/// Loads the high scores.
	/// </summary>
	public static void LoadHighScores()
	{
		// Rebuilds the dictionary from "level:data" lines. Blank or colon-less lines are skipped,
		// only the text between the first and second colon is parsed, and a level listed twice
		// makes Dictionary.Add throw.
		allHighScores = new Dictionary<string, ScoreData>();
		string fileData = PlayerPrefs.GetString("High Scores");
		string[] lines = fileData.Split('\n');
		for(int i = 0; i < lines.Length; i++)
		{
			string[] vals = lines[i].Split(':');
			if(vals.Length >= 2)
			{
				allHighScores.Add(vals[0], ScoreData.FromFileString(vals[1]));
			}
		}
	}
	/// <summary>
	/// Saves the high scores.
	/// </summary>
	public static void SaveHighScores()
	{
		string fileData = string.Empty;
		foreach(KeyValuePair<string, ScoreData> kv in allHighScores)
		{
			// Writes the same "level:data" line form that LoadHighScores splits on, one entry per
			// line.
			fileData += kv.Key + ":" + kv.Value.ToFileString() + '\n';
		}
		PlayerPrefs.SetString("High Scores", fileData);
	}
	public static int CalculateXPAddedFromBiscuits(int numBiscuits)
	{
		// Gives one XP per ten biscuits, rounded, so 37 biscuits give 4.
		return Mathf.RoundToInt(numBiscuits * 0.1f);
	}
	public void DisplayScore()
	{
		// Scores the zombie's current jump against the current requirements and commits it under
		// the current level.
		ScoreData newScore = new ScoreData(ZombieControl.main, levelReqs, true);
		CommitHighScore(newScore, currentLevel);
	}
	
	/// <summary>
	/// Checks for a new high score. If the new score is better than the current high score, the new score will overwrite the old score.
	/// </summary>
	/// <param name="newScore">New score.</param>
	/// <param name="level">Level.</param>
	private static void CommitHighScore(ScoreData newScore, string level)
	{
		if(newScore == null)
		{
			return;
		}
		if(allHighScores == null)
		{
			allHighScores = new Dictionary<string, ScoreData>();
		}
		// A stored score is replaced by one with a higher jumpHeightIndex, or an equal index with
		// a higher rawScore; ties keep the old entry. Saving and the achievement check run whether
		// or not the entry was replaced.
		if(allHighScores.ContainsKey(level)) // levelRatingDictionary exists (High Score exists at this level)
		{ // Compare High Score
			ScoreData oldScore = allHighScores[level];

			if(oldScore == null) // What to do if low score was cleared somehow?
			{
				allHighScores[level] = newScore;
			}
			else if(newScore.jumpHeightIndex > oldScore.jumpHeightIndex)
			{
				allHighScores[level] = newScore;
			}
			else if(newScore.jumpHeightIndex == oldScore.jumpHeightIndex
				&& newScore.rawScore > oldScore.rawScore)
			{
				allHighScores[level] = newScore;
			}
		}
		else
		{
			allHighScores[level] = newScore;
			Debug.Log("No high score exists, creating it.");
		}
		SaveHighScores();
		CheckForAchievements();
	}
	
	/// <summary>
	/// Gets the high score.
	/// </summary>
	/// <returns>The high score.</returns>
	/// <param name="level">Level.</param>
	/// <param name="mode">Mode.</param>
	public static int GetHighScore(string level, string mode)
	{
		return PlayerPrefs.GetInt(level + "." + mode + ".bestTotalScore");
	}
	/// <summary>
	/// Sets the high score.
	/// </summary>
	/// <param name="level">Level.</param>
	/// <param name="mode">Mode.</param>
	/// <param name="newValue">New value.</param>
	public static void SetHighScore(string level, string mode, int newValue)
	{
		PlayerPrefs.SetInt(level + "." + mode + ".bestTotalScore", newValue);
	}
	/// <summary>
	/// Gets the highest platform reached.
	/// </summary>
	/// <returns>The highest platform reached.</returns>
	/// <param name="level">Level.</param>
	public static float GetHighestPlatformReached(string level)
	{
		return PlayerPrefs.GetFloat(level + "_highestPlatformFloat");
	}
	public static int biscuitsSpent
	{
		get
		{
			return PlayerPrefs.GetInt("BiscuitsSpent", 0);
		}
		set
		{
			PlayerPrefs.SetInt("BiscuitsSpent", value);
		}
	}
	public static int cakesSpent
	{
		get
		{
			return PlayerPrefs.GetInt("CakesSpent", 0);
		}
		set
		{
			PlayerPrefs.SetInt("CakesSpent", value);
		}
	}
	public static int purchasesMade
	{
		get
		{
			return PlayerPrefs.GetInt("PurchasesMade", 0);
		}
		set
		{
			PlayerPrefs.SetInt("PurchasesMade", value);
		}
	}
	public static int biscuits
	{
		get
		{
			return PlayerPrefs.GetInt("Biscuits", 0);
		}
		set
		{
			if(value != biscuits)
			{
				// Reports to FuseAPI as currency 1 only when the amount changes. Every set writes
				// and saves PlayerPrefs at once.
				FuseAPI.RegisterCurrency(1, value);
			}

			PlayerPrefs.SetInt("Biscuits", value);
			PlayerPrefs.Save();
		}
	}
	
	public static int biscuitsRaw
	{
		get
		{
			return PlayerPrefs.GetInt("Biscuits", 0);
		}
		set
		{
			if(value != biscuitsRaw)
			{
				FuseAPI.RegisterCurrency(1, value);
			}
			
			// Reads and writes the same "Biscuits" key as biscuits, with the same FuseAPI report.
			PlayerPrefs.SetInt("Biscuits", value);
			PlayerPrefs.Save();
		}
	}
	public static bool hasBiscuitBaker
	{
		get
		{
			return PlayerPrefs.GetInt("BiscuitBaker", 0) == 1;
		}
		set
		{
			PlayerPrefs.SetInt("BiscuitBaker", value ? 1 : 0);
			PlayerPrefs.Save();
		}
	}
	/**
	 * Cakes are the second currency.
	 */ 
	public static int cakes
	{
		get
		{
			return PlayerPrefs.GetInt("Braincakes", 0);
		}
		set
		{
			if(value != cakes)
			{
				// Stored under "Braincakes" and reported as currency 2 on change.
				FuseAPI.RegisterCurrency(2, value);
			}
			PlayerPrefs.SetInt("Braincakes", value);
			PlayerPrefs.Save();
		}
	}
	/**
	 * Experience determines player level. Reaching the requirement for the next level resets XP and raises the level.
	 * The experience needed for each level can be changed in this script.
	 */ 
	public static int xp
	{
		get
		{
			return PlayerPrefs.GetInt("PlayerXP", 0);
		}
		set
		{
			// Reaching the requirement sets XP to 0 rather than carrying the excess over, and
			// raises level by one. From level 0 the requirement is 7, so setting 9 stores 0 and
			// level becomes 1.
			if(value >= GetXPRequirementForNextLevel())
			{
				value = 0;
				level++;
			}
			PlayerPrefs.SetInt("PlayerXP", value);
			PlayerPrefs.Save();
		}
	}
	public static int level
	{
		get
		{
			return PlayerPrefs.GetInt("PlayerLevel", 0);
		}
		set
		{
			// FuseAPI is told about the level only when it changes.
			if(value != level)
			{
				FuseAPI.RegisterLevel(value);
			}
			PlayerPrefs.SetInt("PlayerLevel", value);
			PlayerPrefs.Save();
		}
	}
	public static float xpRequiredExponent
	{
		get
		{
			return 1f;
		}
	}
	public static float xpRequiredBase
	{
		get
		{
			return 4f;
		}
	}
	public static int GetXPRequirementForNextLevel()
	{
		int nextLevel = level +1;
		
		// The requirement is a base of 4 plus three per level. At level 2 the next level is 3,
		// which needs 4 + 9 = 13 XP.
		return Mathf.RoundToInt(xpRequiredBase + nextLevel * 3);
	}
	public static Dictionary<string, ScoreData> allHighScores;
	public static int xpAdded;

	private static IAchievementDescription[] allAchievementDescriptions;
	private static IAchievement[] allAchievements;
	public static void LoggedInToGameCenter(bool success)
	{
		if(success)
		{
			// Both loads are asynchronous, and CheckForAchievements does nothing until
			// DescriptionsLoaded has run.
			Social.LoadAchievementDescriptions(DescriptionsLoaded);
			Social.LoadAchievements(AchievementsLoaded);
		}
	}
	public static void DescriptionsLoaded(IAchievementDescription[] all)
	{
		allAchievementDescriptions = all;
	}
	public static void AchievementsLoaded(IAchievement[] all)
	{
		allAchievements = all;
	}
	public static void CheckForAchievements()
	{
		if(Social.localUser.authenticated && allAchievementDescriptions != null)
		{
			// Builds a key such as "LevelMinePlatform2" for start index 2. Progress 100 is
			// reported only when a loaded description has exactly that id.
			string key = "Level" + currentLevel + "Platform" + CompetitionSequenceBase.current.currentStartIndex;
			foreach(IAchievementDescription description in allAchievementDescriptions)
			{
				if(description.id == key)
				{
					Social.ReportProgress(key, 100, null);
				}
			}
		}
	}
	
	public static bool IsAchievementDone(string achievementID)
	{
		// Returns false while achievements are unloaded or when no achievement has the id.
		if(allAchievements != null)
		{
			for(int i = 0; i < allAchievements.Length; i++)
			{
				if(allAchievements[i].id == achievementID)
				{
					return allAchievements[i].completed;
				}
			}
		}
		return false;
	}
}
