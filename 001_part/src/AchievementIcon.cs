using UnityEngine;

public class AchievementIcon : MonoBehaviour {
	
	public tk2dTextMesh achievementNameField;
	public tk2dTextMesh descriptionField;
	public tk2dSprite icon;
	public tk2dSprite lockIcon;

	public string achievementID = "LevelAbandonedMinePlatform0";
	
	/// <summary>
	/// An id prefix that matches none of this game's achievements; Score is asked for achievementID alone.
	/// </summary>
	public static string rootAchievement{
		get{
			return "com.bravero.CrazyJump";
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Evaluated every frame so the lock icon follows the completion state as it changes.
		lockIcon.enabled = !Score.IsAchievementDone(achievementID);
	}
}
