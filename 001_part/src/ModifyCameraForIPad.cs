/*
 * Sets each camera's orthographic size from the screen height, then halves or doubles a shared
 * multiplier until the size falls between the minimum and the maximum. It runs in Start and again
 * 0.1 s later, and main gives the drag code access to cameraRotation.
 */
using UnityEngine;

public class ModifyCameraForIPad : MonoBehaviour
{
	public static ModifyCameraForIPad main;
	public float cameraRotation = 0;
	
	public float minimumOrthoSize = 3.5f;
	public float maximumOrthoSize = 7;
	public float defaultOrthoSize = 5;
	public float defaultScreenHeight = 640;
	
	public bool alsoModifyCamerasInChildren = true;
	
	public float calculatedPPMultiplier = 1;
	public bool rotateToMatchOrientation = true;
	
	// Use this for initialization
	void Start ()
	{
		main = this;
		
		StartTwo();
		Invoke("StartTwo", 0.1f);
	}
	
	void StartTwo()
	{
		if (alsoModifyCamerasInChildren) {
			Camera[] cams = GetComponentsInChildren<Camera>();
			foreach (var cam in cams) {
				AdjustCamera(cam);
			}
		}
		else {
			AdjustCamera(camera);
		}
	}
	
	void AdjustCamera(Camera thisCam)
	{
		if (thisCam) {
			// With the defaults, a screen height of 1536 gives 1536/640*5 = 12, which is above 7,
			// so the multiplier halves to 0.5 and the size becomes 6. The multiplier keeps its
			// value between cameras and between calls.
			float target = Screen.height / defaultScreenHeight * defaultOrthoSize;
		
			int safetyCounter = 0;
			while ((target * calculatedPPMultiplier) > maximumOrthoSize && safetyCounter < 500) {
				calculatedPPMultiplier /= 2;
				safetyCounter++;		
			}
			

			while ((target * calculatedPPMultiplier) < minimumOrthoSize && safetyCounter < 500) {
				calculatedPPMultiplier *= 2;
				safetyCounter++;
			}
		
			if (safetyCounter >= 500) {
				Debug.LogError("Looped too many times - this probably is because your minimum and maximum sizes are badly set.");
			}
		
			thisCam.orthographicSize = target * calculatedPPMultiplier;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}
