using System;
using UnityEngine;

/// <summary>
/// The player character (the zombie diver). On the platform, with no menu showing, a press at
/// dragStartsFrom starts aiming: pulling back gives the launch velocity the other way, as a
/// slingshot, shown on the main launch path; the release launches every body of the ragdoll. In
/// flight a held press tucks and spins it the allowed way. The oil (which oils the zombie's sprites)
/// or a hard hit ends the dive, which is reported to the current competition.
/// </summary>
public class ZombieControl : MonoBehaviour
{
	public static ZombieControl main;

	public Transform body;
	public Transform head;
	public Transform centerPointForAngleCalculation;
	public Transform dragStartsFrom;
	public Rigidbody launchBody;

	public bool canBeLaunched, isInFlight, isCrashed, isLanded, isGrounded, isContracted, isDragging;
	public bool goodLaunchVelocityExists, didLandHeadFirst;
	public bool isSpinLocked, disallowBadJumps;
	public bool allowClockwiseRotation = true, allowCounterclockwiseRotation = true;
	public float totalClockwiseRotation, totalCounterclockwiseRotation;
	public int smashedObjectsCount;

	public float dragStartRadius = 1.5f;			// world units around dragStartsFrom where a press starts aiming
	public float launchSpeedPerUnitDragged = 3;		// speed given by each world unit pulled back
	public float minimumLaunchSpeed = 2, maximumLaunchSpeed = 12;
	public float tuckedSpinSpeed = 6;				// radians per second while tucked
	public float openedSpinFraction = 0.2f;			// share of the spin kept when opening again
	public float crashSpeed = 6, headPopSpeed = 3;	// relative speed of a hit that ends the dive / pops the head off

	float landingAngle, lastAngle;
	Vector3 landingPosition, pressPosition;
	bool divingLocked;

	void Awake()
	{
		if (main && main != this)
			Destroy(main.gameObject);
		main = this;
		Pose(h => h.SetDefault());
	}

	void Update()
	{
		if (divingLocked)
			return;
		if (canBeLaunched && !InGameMenuController.main.isMenuShowing)
			Aim();
		else if (isInFlight && !isSpinLocked && Utilities.IsTappingOrClicking() != isContracted)
			Tuck(!isContracted);
	}

	void FixedUpdate()
	{
		if (isInFlight)
			TrackRotation();
	}

	void Aim()
	{
		Camera cam = Camera.main;
		LaunchPath path = InGameMenuController.main.mainLaunchPath;
		if (!isDragging)
		{
			if (!Utilities.DidTapOrClickStart())
				return;
			pressPosition = Utilities.GetTapOrMousePosition();
			Vector3 fromZombie = cam.ScreenToWorldPoint(pressPosition) - dragStartsFrom.position;
			if (new Vector2(fromZombie.x, fromZombie.y).magnitude > dragStartRadius)
			{
				CameraFollower.main.BeginDraggingCamera();
				return;
			}
			isDragging = true;
			Pose(h => h.SetCrouched());
		}
		if (Utilities.IsTappingOrClicking())
		{
			// Both points are read through the camera of this frame, so a moving camera does not change the aim.
			Vector3 pull = cam.ScreenToWorldPoint(pressPosition) - cam.ScreenToWorldPoint(Utilities.GetTapOrMousePosition());
			Vector3 velocity = Vector3.ClampMagnitude(new Vector3(pull.x, pull.y, 0) * launchSpeedPerUnitDragged, maximumLaunchSpeed);
			goodLaunchVelocityExists = velocity.magnitude >= minimumLaunchSpeed;
			path.showingPath = goodLaunchVelocityExists;
			path.showVelocity = velocity;
			path.startFromPosition = centerPointForAngleCalculation.position;
			path.visibleDotPercentage = velocity.magnitude / maximumLaunchSpeed;
			if (disallowBadJumps)
				path.aimIsGood = path.IsWithinIdealTrajectoryRange();
			return;
		}
		isDragging = false;
		path.showingPath = false;
		if (goodLaunchVelocityExists && disallowBadJumps && !path.aimIsGood)
			CompetitionSequenceBase.current.DiveNotInIdealTrajectory();
		else if (goodLaunchVelocityExists)
			Launch(path.showVelocity);
		if (canBeLaunched)
			Pose(h => h.SetDefault());
		goodLaunchVelocityExists = false;
	}

	void Launch(Vector3 velocity)
	{
		canBeLaunched = false;
		isInFlight = true;
		foreach (Rigidbody part in GetComponentsInChildren<Rigidbody>())
		{
			part.isKinematic = false;
			part.velocity = velocity;
		}
		lastAngle = body.eulerAngles.z;
		CompetitionSequenceBase.current.lastJumpTrajectory = velocity;
		CameraFollower.main.BeginJump();
		Pose(h => h.SetOpened());
	}

	void Tuck(bool tucked)
	{
		isContracted = tucked;
		if (tucked)
		{
			Pose(h => h.SetContracted());
			// Clockwise, a forward flip, turns the z angle down.
			rigidbody.angularVelocity = new Vector3(0, 0, allowClockwiseRotation ? -tuckedSpinSpeed : allowCounterclockwiseRotation ? tuckedSpinSpeed : 0);
		}
		else
		{
			Pose(h => h.SetOpened());
			rigidbody.angularVelocity *= openedSpinFraction;
		}
	}

	void TrackRotation()
	{
		float turned = Mathf.DeltaAngle(lastAngle, body.eulerAngles.z);
		lastAngle = body.eulerAngles.z;
		if (turned < 0)
			totalClockwiseRotation -= turned;
		else
			totalCounterclockwiseRotation += turned;
	}

	void Pose(Action<AdjustRagdollHinge> pose)
	{
		foreach (AdjustRagdollHinge h in GetComponentsInChildren<AdjustRagdollHinge>())
			pose(h);
	}

	public void LockDiving()
	{
		divingLocked = true;
	}

	public void UnlockDiving()
	{
		divingLocked = false;
	}

	public void SetVictoryPose()
	{
		Pose(h => h.SetVictory());
	}

	public void SetFailurePose()
	{
		Pose(h => h.SetFailure());
	}

	/// <summary>Sent by MessageOnTrigger: the body goes limp.</summary>
	public void GoRagdoll()
	{
		Pose(h => h.SetCrashed());
	}

	public void DialogOver()
	{
	}

	public void ApplyWind(Vector3 velocity)
	{
		if (rigidbody)
			rigidbody.AddForce(velocity, ForceMode.Acceleration);
	}

	/// <summary>Every collider entering the oil calls this; only the first call counts.</summary>
	public void LandInOil(Vector3 surfacePosition)
	{
		if (isLanded)
			return;
		isLanded = true;
		landingPosition = surfacePosition;
		// The oil skips the zombie's own colliders, so the zombie oils its own sprites.
		BroadcastMessage("GetOily", OilContainer.main.oilyStringSuffix, SendMessageOptions.DontRequireReceiver);
		EndDive(true);
	}

	/// <summary>Fixes the turns and the entry angle and reports the dive; the flight ends only after the report.</summary>
	void EndDive(bool inOil)
	{
		TrackRotation();
		CalculateLandingAngle();
		ScoreData score = new ScoreData(this, Score.main.levelReqs, inOil);
		if (inOil)
		{
			CompetitionSequenceBase.current.ZombieLandedInOil(score);
			Score.main.DisplayScore();
		}
		else
			CompetitionSequenceBase.current.ZombieCrashed(score);
		isInFlight = false;
	}

	public void RiseFromOil()
	{
		if (!isLanded)
			return;
		transform.position = landingPosition;
		transform.rotation = Quaternion.identity;
		foreach (Rigidbody part in GetComponentsInChildren<Rigidbody>())
			part.isKinematic = true;
	}

	/// <summary>
	/// A hit in flight faster than crashSpeed ends the dive; on the head, faster than headPopSpeed
	/// knocks the head off. Smashable objects and the zombie's own head never count.
	/// </summary>
	public void ProcessCollision(Collision collision)
	{
		SmashOnCollision smashable = collision.collider.GetComponent<SmashOnCollision>();
		if (!isInFlight || collision.transform.IsChildOf(head) || (smashable && smashable.destructible))
			return;
		if (ParticleSpawnMaster.main)
			ParticleSpawnMaster.main.SpawnFor(collision);
		float speed = collision.relativeVelocity.magnitude;
		if (speed > headPopSpeed && IsHeadAttached() && collision.contacts[0].thisCollider.transform.IsChildOf(head))
			head.GetComponent<StumpGraphics>().RemoveHead();
		if (speed > crashSpeed)
		{
			isCrashed = true;
			Pose(h => h.SetCrashed());
			EndDive(false);
			SlowMotion.main.StartCoroutine(SlowMotion.main.SlowMo());
		}
	}

	/// <summary>
	/// Degrees off the vertical at entry, 0 to 90, whichever end goes first (didLandHeadFirst tells
	/// which): read live in flight, fixed once the dive ends.
	/// </summary>
	public float CalculateLandingAngle()
	{
		if (isInFlight)
		{
			float tilt = Vector3.Angle(body.up, Vector3.up);
			didLandHeadFirst = tilt > 90;
			landingAngle = didLandHeadFirst ? 180 - tilt : tilt;
		}
		return landingAngle;
	}

	public bool IsHeadAttached()
	{
		return head.GetComponent<StumpGraphics>().watchJoint;
	}
}
