using UnityEngine;

/* This script is for the script rendering your launch arc, just prior to launching.
 * It does NOT control your path when you are in the air, NOR does it react to what happens in the air. */

public class LaunchPath : MonoBehaviour 
{
	public Transform arrow, oilContainerIndicator, label;
	public tk2dSprite oilContainerIndicatorSprite;
	public bool showOilContainerIndicator, hideWindIndicator;
	public Transform aimEnd;
	public GameObject[] dotPrefabs;
	public int dotCount;
	public float startingTimeInterval;
	public tk2dSprite postLaunchGhost;
	float ghostLaunchTime;
	float visibilityLerp;
	public float oilContainerIndicatorMoveSpeed = 10;			// speed at which the oil container indicator arrow moves up or down
	public float oilContainerIndicatorHalfPercentage = 0.25f;	// percentage the oil container will be shown at (1 == full height)
	public float oilContainerIndicatorInvisibleOffset = 6;		// How far down is the oilContainerIndicator?
	public float simulationTimeInterval = 0.25f;				// how long in seconds before each new point in the arc is calculated
	public float dotMovementSpeed = 0.4f;						// how fast the dots move (along with their animations)
	public float windMultiplier = 0.1f;							// Another fudge number. Higher number = more windage. Weird design.
	public float minDotsVisible = 4;							// Adjust this so that there are obvious dots at close range
	public Vector3 fudgeVelocityMultiplier = new Vector3 (1, 0.8f, 0);			// Fudge number. Might break game if changed?
	public float fudgeGravityMultiplier = 0.7f;					// Another fudge number, in conjunction with the gravity fudge above
	public Vector3 dotPositionOffset = new Vector3(0, 0, 0.2f);	// So that the dots are about to render in front of everything
	public Vector3 idealVelocity = new Vector3 (3.2f, 8.2f, 0);	// Ideal launch trajectory for tutorial
	public Vector3 idealVelocityDeviationStart = new Vector3 (1f, 1f, 0);// Deviation from ideal trajectory (where goodAim begins to fade to badAim)
	public Vector3 idealVelocityDeviationEnd = new Vector3 (0, 0, 0);	// Deviation from ideal trajectory (where badAim is fully shown)
	GameObject[] allDots;
	bool wasActive = true;
	public bool showingPath;									// Set externally
	public Vector3 showVelocity;								// Set externally
	public Vector3 startFromPosition;							// Set externally

	// Tutorial settings

	public float visibleDotPercentage;							// This is set externally from the percentage of the aim meter revealed
	public bool markGoodAndBadAims = false;						// If true, dots are calculated to be either red or green
	public Color nonTutorialColor = Color.white;				// If doing ordinary white dots, what color are they?
	public Color tutorialGoodAimColor = Color.green;			// Good aim is this color
	public Color tutorialBadAimColor = Color.red;				// Bad aim is this color
	public bool aimIsGood = false;								// Set externally

	void Start ()
	{
		allDots = new GameObject[dotCount];
		for (int i = 0; i < dotCount; i++)
		{
			// Prefabs cycle by index, so the dot pattern repeats every dotPrefabs.Length dots.
			allDots[i] = Instantiate (dotPrefabs[i % dotPrefabs.Length]) as GameObject;
			allDots[i].transform.parent = transform;
		}
	}

	void Update () 
	{
		float indicatorBaseY = 0;
		if (CameraFollower.main)
			indicatorBaseY = (ModifyCameraForIPad.main.cameraRotation == 0) ? Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0)).y : Camera.main.ScreenToWorldPoint(new Vector3(0, Screen.height, 0)).y;

		if (label) label.gameObject.SetActiveRecursively(false);

		if (showingPath)
		{
			Vector3 endPosition = Vector3.zero;

			// Slide the dots down
			startingTimeInterval += dotMovementSpeed * Time.deltaTime;
			// Steps back by a whole prefab cycle, so the dots scroll while each position keeps the
			// same prefab look.
			if (startingTimeInterval > simulationTimeInterval)
				startingTimeInterval -= simulationTimeInterval * dotPrefabs.Length;

			// Update the dots
			int visibleDots = Mathf.RoundToInt(Mathf.Lerp(minDotsVisible, dotCount, visibleDotPercentage));
			Vector3 highestPosition = new Vector3(-10000, -10000, -10000);
			for (int i = 0; i < allDots.Length; i++)
			{
				float dotCurrentTime = simulationTimeInterval * i + startingTimeInterval;
				
				GameObject showDot = allDots[i];
				
				// Dots with negative time lie behind the launch point and are hidden.
				showDot.active = dotCurrentTime > 0 && i < visibleDots;
				
				showDot.transform.position = CalculateFor (dotCurrentTime) + dotPositionOffset;

				if (OilContainer.main)
					if (showDot.transform.position.y > OilContainer.main.transform.position.y)
						endPosition = showDot.transform.position;

				if (!OilContainer.main && i == allDots.Length - 1)
					endPosition = showDot.transform.position;

				if (showDot.transform.position.y > highestPosition.y)
					highestPosition = showDot.transform.position;
			}

			if (label != null)
			{
				label.gameObject.SetActiveRecursively(true);
				label.position = highestPosition;
			}

			if (arrow)		// Update the arrow viewing the proposed vector
			{
				arrow.gameObject.active = true;
				arrow.position = ZombieControl.main.launchBody.transform.position;
				// The factor converts radians to degrees.
				float arrowAngle = Mathf.Atan2(showVelocity.y, showVelocity.x) * Mathf.Rad2Deg;
				arrow.rotation = Quaternion.AngleAxis(arrowAngle, Vector3.forward);
				arrow.localScale = new Vector3(showVelocity.magnitude, 50, 1);
			}

			if (InGameMenuController.main.mainLaunchPath == this)
			{
				GraphicStats.AddOnscreenData("showVel.x", showVelocity.x.ToString("#.0"));
				GraphicStats.AddOnscreenData("showVel.y", showVelocity.y.ToString("#.0"));
			}

			if (!ZombieControl.main.disallowBadJumps)
				aimIsGood = true;

			// Resets to plain colour each frame; the tutorial pass below may overwrite it.
			foreach (GameObject currentDot in allDots)
				currentDot.GetComponent<tk2dSprite>().color = nonTutorialColor;
			
			// A zero end position means no dot qualified, so the marker keeps its last state.
			if (aimEnd && endPosition != Vector3.zero)
			{
				aimEnd.gameObject.active = true;
				aimEnd.position = endPosition;
				aimEnd.position = new Vector3(aimEnd.position.x,
				                              indicatorBaseY, 
				                              aimEnd.position.z);
			}
			
			ghostLaunchTime = 0;
			if (postLaunchGhost)
			{
				postLaunchGhost.gameObject.active = false;
			}

			wasActive = true;
		}
		else
		{
			if (wasActive)
			{
				foreach (GameObject currentDot in allDots)
					currentDot.active = false;
			
				if (arrow)
					arrow.gameObject.active = false;
				
				if (aimEnd)
					aimEnd.gameObject.active = false;
			}
	
			// After launch a ghost replays the previewed arc from the launch moment.
			ghostLaunchTime += Time.deltaTime;
			if (postLaunchGhost)
			{
				postLaunchGhost.gameObject.active = true;
				postLaunchGhost.transform.position = CalculateFor(ghostLaunchTime);
			}
			
			wasActive = false;
		}

		// Update oil indicator
		if (oilContainerIndicator)
		{
			if (showOilContainerIndicator && !hideWindIndicator)
			{
				if (ZombieControl.main.canBeLaunched && ZombieControl.main.isDragging)
					visibilityLerp = Utilities.MoveTowards(visibilityLerp, 1, Time.deltaTime * oilContainerIndicatorMoveSpeed);
				else
					visibilityLerp = Utilities.MoveTowards(visibilityLerp, oilContainerIndicatorHalfPercentage, Time.deltaTime * oilContainerIndicatorMoveSpeed);
			}
			else
				visibilityLerp = Utilities.MoveTowards(visibilityLerp, 0, Time.deltaTime * oilContainerIndicatorMoveSpeed);
			
			if (visibilityLerp > 0)
			{
				if (!oilContainerIndicator.gameObject.active)
					oilContainerIndicator.gameObject.SetActiveRecursively(true);
			}
			else
			{
				if (oilContainerIndicator.gameObject.active)
					oilContainerIndicator.gameObject.SetActiveRecursively(false);
			}
			
			// Slides between hidden, partly shown and fully shown heights below the ground line.
			oilContainerIndicator.position = new Vector3(OilContainer.main.transform.position.x,
			                                             Mathf.Lerp(indicatorBaseY - oilContainerIndicatorInvisibleOffset, indicatorBaseY, visibilityLerp),
			                                             OilContainer.main.transform.position.z);
			
			// The sprite is mirrored to point with the wind direction.
			oilContainerIndicatorSprite.scale = new Vector3(Wind.main.velocity.x > 0 ? -5 : 5, 5, 5);
		}

		if (markGoodAndBadAims)
		{
			float goodAim = GetNormalizedVelocityDeviation();
			for (int i = 0; i < allDots.Length; i++)
			{
				allDots[i].GetComponent<tk2dSprite>().color = Color.Lerp(tutorialBadAimColor, tutorialGoodAimColor, goodAim);
			}
		}
	}

	public bool IsWithinIdealTrajectoryRange()
	{
		// Counts as within range once both axes are more than 20 % of the way toward ideal.
		return GetNormalizedVelocityDeviation() > .2f;
	}

	/// <summary>
	/// Returns 0 to 1 per axis, where 1 is within the end band and 0 is at or beyond the start
	/// band; the lower axis wins. For example, with ideal x 3.2, start 1 and end 0, x 2.7 gives
	/// 0.5.
	/// </summary>
	public float GetNormalizedVelocityDeviation()
	{
		float xMin = idealVelocity.x - idealVelocityDeviationStart.x;
		float xMax = idealVelocity.x - idealVelocityDeviationEnd.x;

		if (showVelocity.x > idealVelocity.x)
		{
			xMin = idealVelocity.x + idealVelocityDeviationStart.x;
			xMax = idealVelocity.x + idealVelocityDeviationEnd.x;
		}

		xMax -= xMin;
		float xDistFromBase = showVelocity.x - xMin;
		float xNormal = xDistFromBase / xMax;
		xNormal = Mathf.Clamp(xNormal, 0, 1);

		float yMin = idealVelocity.y - idealVelocityDeviationStart.y;
		float yMax = idealVelocity.y - idealVelocityDeviationEnd.y;
		
		if (showVelocity.y > idealVelocity.y)
		{
			yMin = idealVelocity.y + idealVelocityDeviationStart.y;
			yMax = idealVelocity.y + idealVelocityDeviationEnd.y;
		}
		
		yMax -= yMin;
		float yDistFromBase = showVelocity.y - yMin;
		float yNormal = yDistFromBase / yMax;
		yNormal = Mathf.Clamp(yNormal, 0, 1);

		float lowerNormal = xNormal;
		if (yNormal < xNormal)
			lowerNormal = yNormal;

		return lowerNormal;
	}

	public Vector3 CalculateFor (float t)
	{
		// Velocity is scaled per axis, reducing the shown y by default.
		Vector3 velocity = Vector3.Scale(fudgeVelocityMultiplier, showVelocity * t);

		// Gravity and wind are both applied as t squared times a tuning factor, not 0.5 times
		// acceleration times t squared, so the tuning values set the curve.
		return startFromPosition + t * t * Physics.gravity * fudgeGravityMultiplier + t * t * Wind.main.velocity * windMultiplier + velocity;
	}
}
