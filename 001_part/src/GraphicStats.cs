/*
 * Shows an on-screen debug readout. Once debug mode is on, LateUpdate samples the frame rate each
 * frame and tracks the lowest and highest values. Every fpsUpdateInterval seconds of real time, it
 * writes all key/value pairs gathered through AddOnscreenData to fpsText, clears them, and seeds
 * the next batch with FPS figures. The Toggle methods flip debug mode or the active state of scene
 * objects.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Graphic stats.
/// </summary>
public class GraphicStats : MonoBehaviour
{
	bool debugMode;
	public SubmenuController myDrawer;
	public tk2dTextMesh fpsText;
	public static GraphicStats main;
	public float fpsUpdateInterval = .2f;
	float lastUpdate;
	float highestFPS;
	float lowestFPS = 9999;
	Dictionary<string, string> allDebugData = null;
	public GameObject sky, scape, launchPath;

	void Start ()
	{
		Application.targetFrameRate = 60; // no vsync issues please!
		main = this;
	}

	void LateUpdate ()
	{
		// Three touches or the D key can only switch debug mode on; ToggleDebugMode is the way to
		// turn it off.
		if (Input.touchCount >= 3 || Input.GetKeyDown ("d")) {
			debugMode = true;
		}
		myDrawer.submenuActive = debugMode;
		if (debugMode) {
			// For example, a deltaTime of 0.02 at timeScale 1 gives 50.
			float current = 1f / Time.deltaTime * Time.timeScale;
			if (current < lowestFPS)
				lowestFPS = current;
			if (current > highestFPS)
				highestFPS = current;
	 
			if (Time.realtimeSinceStartup > lastUpdate + fpsUpdateInterval) {

				if (allDebugData != null) {
					string fpsString = string.Empty;
					foreach (KeyValuePair<string, string> pair in allDebugData) {
						fpsString += pair.Key + ": " + pair.Value + "\n";
					}
					fpsText.text = fpsString;
				} else {
					fpsText.text = "-";
				}
				// The text shown is the batch gathered over the previous interval, so the FPS
				// figures appear one interval after they are sampled.
				allDebugData = null;
				GraphicStats.AddOnscreenData ("FPS", current.ToString ("#.0"));
				GraphicStats.AddOnscreenData ("Low", lowestFPS.ToString ("#.0"));
				GraphicStats.AddOnscreenData ("High", highestFPS.ToString ("#.0"));

				highestFPS = 0;
				lowestFPS = 9999;
				lastUpdate = Time.realtimeSinceStartup;
			}
		}
	}
 
	public static void AddOnscreenData (string key, string myData)
	{
		// Calls made before Start sets main are dropped, and a repeated key overwrites its earlier
		// value.
		if (!main) return;
		if (main.allDebugData == null)
			main.allDebugData = new Dictionary<string, string> ();
		main.allDebugData [key] = myData;
	}
	

	public void ToggleDebugMode(){
		debugMode = !debugMode;
		myDrawer.submenuActive = debugMode;
	}

	public void ToggleSky(){
		sky.SetActiveRecursively(!sky.active);
	}
	
	public void ToggleScape(){
		scape.SetActiveRecursively(!scape.active);
	}

	public void ToggleInteractive(){
	}
	
	public void ToggleZombie(){
		ZombieControl.main.gameObject.SetActiveRecursively(!ZombieControl.main.gameObject.active );
	}

	public void ToggleLaunchPath(){
		launchPath.SetActiveRecursively(!launchPath.active);
	}
}
