using System.Collections;
using UnityEngine;

/// <summary>Starts a dive's level from the menu: the splash comes up and the level loads behind it after a short delay.</summary>
public class LevelLoader : MonoBehaviour
{
	public float delay = 1f;

	public void LoadLevelAfterDelay(string levelName)
	{
		SplashScreen.Show();
		StartCoroutine(LoadAfterDelay(levelName));
	}

	IEnumerator LoadAfterDelay(string levelName)
	{
		yield return new WaitForSeconds(delay);
		Application.LoadLevelAsync(levelName);
	}
}
