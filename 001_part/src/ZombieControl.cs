using UnityEngine;

/// <summary>
/// The player character (the zombie diver): the state and calls the rest of the game uses. Aiming,
/// launch, flight, oil entry and crash reporting are not written yet (a later issue), so the flags
/// change only when others set them, and the poses go straight to the ragdoll's hinges.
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

	float landingAngle;
	Vector3 landingPosition;
	bool divingLocked;

	void Awake()
	{
		main = this;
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
		foreach (AdjustRagdollHinge h in GetComponentsInChildren<AdjustRagdollHinge>())
			h.SetVictory();
	}

	public void SetFailurePose()
	{
		foreach (AdjustRagdollHinge h in GetComponentsInChildren<AdjustRagdollHinge>())
			h.SetFailure();
	}

	/// <summary>Sent by MessageOnTrigger: the body goes limp.</summary>
	public void GoRagdoll()
	{
		foreach (AdjustRagdollHinge h in GetComponentsInChildren<AdjustRagdollHinge>())
			h.SetCrashed();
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
	}

	public void RiseFromOil()
	{
		if (isLanded)
			transform.position = landingPosition;
	}

	public void ProcessCollision(Collision collision)
	{
	}

	/// <summary>Degrees from a straight entry, kept from the moment of entry.</summary>
	public float CalculateLandingAngle()
	{
		return landingAngle;
	}

	public bool IsHeadAttached()
	{
		return true;
	}
}
