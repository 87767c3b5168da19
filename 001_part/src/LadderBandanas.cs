/*
 * A single instance survives scene loads and turns a highest-platform value into a bandana level
 * from 0 to 5 by comparing it with five thresholds, plus matching unlock text and sprite id. Later
 * copies destroy themselves in Awake.
 */
using UnityEngine;

public class LadderBandanas : MonoBehaviour {
	public static LadderBandanas main;

	public AudioClip bandanaUnlockSound;
	public int levelsToUnlockBandana1, levelsToUnlockBandana2, levelsToUnlockBandana3, levelsToUnlockBandana4, levelsToUnlockBandana5;
	public string level1UnlockedText = "You unlocked level 1!";
	public string level2UnlockedText = "You unlocked level 2!";
	public string level3UnlockedText = "You unlocked level 3!";
	public string level4UnlockedText = "You unlocked level 4!";
	public string level5UnlockedText = "You unlocked level 5!";

	void Awake()
	{
		if (!main) 
		{
			main = this;
			DontDestroyOnLoad(gameObject);
		}
		else
			Destroy(gameObject);
	}

	/// <summary>
	/// Thresholds are compared in order and assumed ascending: with 5, 10, 20, 30, 40, a value of
	/// 12 gives 2 and a value of 4 gives 0.
	/// </summary>
	public int GetBandageLevelFromHighestPlatform(int highestPlatformVal)
	{
		if (highestPlatformVal < levelsToUnlockBandana1)
		{
			return 0;
		}
		else if (highestPlatformVal < levelsToUnlockBandana2)
		{
			return 1;
		}
		else if (highestPlatformVal < levelsToUnlockBandana3)
		{
			return 2;
		}
		else if (highestPlatformVal < levelsToUnlockBandana4)
		{
			return 3;
		}
		else if (highestPlatformVal < levelsToUnlockBandana5)
		{
			return 4;
		}
		else return 5;
	}

	/// <summary>
	/// Uses the same thresholds as the level lookup; below the first threshold it returns null.
	/// </summary>
	public string GetBandageTextFromHighestPlatform(int highestPlatformVal)
	{
		if (highestPlatformVal < levelsToUnlockBandana1)
		{
			return null;
		}
		else if (highestPlatformVal < levelsToUnlockBandana2)
		{
			return level1UnlockedText;
		}
		else if (highestPlatformVal < levelsToUnlockBandana3)
		{
			return level2UnlockedText;
		}
		else if (highestPlatformVal < levelsToUnlockBandana4)
		{
			return level3UnlockedText;
		}
		else if (highestPlatformVal < levelsToUnlockBandana5)
		{
			return level4UnlockedText;
		}
		else return level5UnlockedText;
	}

	/// <summary>
	/// Level 0 has no sprite, so it returns null.
	/// </summary>
	public string GetBandageSpriteIdFromHighestPlatform(int highestPlatformVal)
	{
		int bandageLevel = GetBandageLevelFromHighestPlatform(highestPlatformVal);
		
		Debug.Log("BANDAGE LEVEL: "+bandageLevel);
		
		if (bandageLevel == 1)
		{
			return "Bandana1_ingame";
		}
		else if (bandageLevel == 2)
		{
			return "Bandana2_ingame";
		}
		else if (bandageLevel == 3)
		{
			return "Bandana3_ingame";
		}
		else if (bandageLevel == 4)
		{
			return "Bandana4_ingame";
		}
		else if (bandageLevel == 5)
		{
			return "Bandana5_ingame";
		}
		else
			return null;
	}
}
