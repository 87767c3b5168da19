/*
 * Picks the tk2d "2x" platform when either screen side is at least 2048 pixels, otherwise "1x",
 * then loads scene index 1.
 */
using UnityEngine;

public class Preload : MonoBehaviour
{
	void Start ()
	{
		if(Screen.width >= 2048 || Screen.height >= 2048) {
			// HD scale
			tk2dSystem.CurrentPlatform = "2x";
		}
		else {
			// SD scale
			tk2dSystem.CurrentPlatform = "1x";
		}
		
		Application.LoadLevel(1);
	}
}
