/*
 * Sets the global audio volume every frame: half while a game-over or victory board shows,
 * otherwise full or silent, depending on the mute setting and on whether any ad is showing.
 */
using UnityEngine;

public class AudioMuter : MonoBehaviour 
{
	public static AudioMuter main;
	public float timeToFadeAudio = 0.5f;
	
	void Awake()
	{
		main = this;
	}
	
	void Update()
	{
		if (AudioListener.volume > 0 && InGameMenuController.main != null)
		{
			// F counts only on the frame it is pressed; the early return skips the mute check
			// below, and the whole branch is skipped once volume is already zero.
			if (InGameMenuController.main.gameOverBoard.submenuActive || InGameMenuController.main.victoryBoard.submenuActive || Input.GetKeyDown(KeyCode.F))
			{
				AudioListener.volume = .5f;
				return;
			}
		}
		// MuteSetting defaults to 1, meaning sound on.
		if (PlayerPrefs.GetInt("MuteSetting", 1) != 0 && !(NewMenuController.main != null && NewMenuController.main.adShowing) && !(InGameMenuController.main != null && InGameMenuController.main.adShowing))
		{
			AudioListener.volume = 1f;
		}
		else
		{
			AudioListener.volume = 0f;
		}
	}
}
