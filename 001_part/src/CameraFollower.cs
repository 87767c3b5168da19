/*
 * Positions the game camera. Each LateUpdate pins Z, adds explosion shake and clamps the camera so
 * the whole view stays inside the constraints box. Coroutines move it in between: dragging with
 * momentum, a delayed eased return to the zombie, eased tracking of a target, and a jump mode that
 * maps the zombie's X and follows a lead point in Y. The flags isSlowTracking, isDraggingCamera
 * and isSlidingAfterDragging mark which of these is active, and BeginJump stops every coroutine
 * and clears them.
 */
using UnityEngine;
using System.Collections;

public class CameraFollower : MonoBehaviour
{
	public static CameraFollower main;
	public BoxCollider constraints;
	public Transform following;
	public float cameraDraggingMovementFactor = 1;
	public float slowdownTimeAfterDragging = 1;
	public float delayAfterDragging = 1;
	public float leadZombieBySeconds = 1;
	[HideInInspector]
	public float zombieLeadAdjustSpeed = 2;
	public float maxDistanceFromZombieInertia = 3.5f;
	public float timeToTransitionToJumpBehavior = 1;
	public float timeToTransitionToCrashBehavior = 0.2f;
	public float yOffsetForTopOfScreenPush = 4;
	public float zombieXMin = -9.18f;
	public float zombieXMax = 4.62f;
	public float cameraXMin = -5.185f;
	public float cameraXMax = -0.86f;
	private Camera myCamera;
	private float trackingDuration;
	private Transform toFollowAfterTracking;
	private Vector3 trackingStartedPos;
	[HideInInspector]
	public bool isSlowTracking;
	
	private float shakeMagnitude = 3;
	private float shakeUntilTime;
	private float shakeChangeRate;
	
	private float cameraMaximumYPositionWhileDragging;
	
	private Vector3 lastMousePosition;
	[HideInInspector]
	public bool isDraggingCamera;
	
	[HideInInspector]
	public bool isSlidingAfterDragging;
	
	void Awake()
	{
		main = this;
		myCamera = camera;
	}
	
	// Use this for initialization
	void Start ()
	{
		myCamera = camera;
		if (!myCamera) {
			myCamera = Camera.mainCamera;
		}
	}
	
	// Update is called once per frame
	void LateUpdate ()
	{
		// This runs after Update and after resumed coroutines, so the shake and the clamp act on
		// whatever position those set this frame; clamping last keeps a shaken camera in bounds.
		transform.position = new Vector3(transform.position.x, transform.position.y, -13);
		
		ApplyExplosionShake();
		RestrictCameraToBounds();
		
		if (Input.GetMouseButtonUp(0) && isDraggingCamera) {
			// Started by name so BeginDraggingCamera can cancel it with StopCoroutine.
			StartCoroutine("ReturnCameraToNeutral");
		}
	}
	
	public void SlowTrack(Vector3 startPosition, Transform newFollower, float duration)
	{
		if (isSlowTracking) {
			return;
		}
		
		trackingDuration = duration;
		toFollowAfterTracking = newFollower;
		trackingStartedPos = startPosition;
		isSlowTracking = true;
		StartCoroutine(SlowTrackCoroutine());
	}
	
	public void SlowTrack(Transform newFollower, float duration)
	{
		// Unlike the overload above, only a repeat request for the same target is ignored. A
		// different target starts a second coroutine while any earlier one keeps running on these
		// same shared fields.
		if (isSlowTracking && toFollowAfterTracking == newFollower) {
			return;
		}
		
		trackingDuration = duration;
		toFollowAfterTracking = newFollower;
		trackingStartedPos = transform.position;
		isSlowTracking = true;
		StartCoroutine(SlowTrackCoroutine());
	}
	
	IEnumerator SlowTrackCoroutine()
	{
		float t = 0;
		while (t < trackingDuration) {
			float normT = t / trackingDuration;
			if (toFollowAfterTracking) {
				// Eases from the start point toward the clamped target plus offset; a duration of
				// 2 at t 1 gives normT 0.5. A zero duration skips the loop, so the camera snaps at
				// once.
				transform.position = Utilities.LerpWithType(LerpType.Sinerp, trackingStartedPos, RestrictPointToBounds(toFollowAfterTracking.position + offsetFromFollower), normT);
			}
			
			RestrictCameraToBounds();
			
			yield return 0;
			t += Time.deltaTime;
		}
		if (toFollowAfterTracking) {
			transform.position = toFollowAfterTracking.position + offsetFromFollower;
		}
		isSlowTracking = false;
		following = toFollowAfterTracking;
	}
	
	public void Shake(float shakeAmount, float duration)
	{
		shakeMagnitude = shakeAmount;
		shakeUntilTime = Time.time + duration;
		// The magnitude falls linearly to about zero by shakeUntilTime: an amount of 3 over 0.5 s
		// gives a rate of 6 per second, so the magnitude is 1.5 after 0.25 s.
		shakeChangeRate = shakeAmount / duration;
	}
	
	public void BeginDraggingCamera()
	{
		if (isSlowTracking) {
			return;
		}
		
		if (isSlidingAfterDragging) {
			// Ends an earlier drag's momentum slide so the new drag starts from rest.
			StopCoroutine("DraggingCamera");
		}
		
		StopCoroutine("ReturnCameraToNeutral");
		
		isDraggingCamera = true;
		lastMousePosition = Utilities.GetNormalizedTapOrMousePosition();
		trackingStartedPos = transform.position;
		StartCoroutine("DraggingCamera");
	}
	
	IEnumerator DraggingCamera()
	{
		Vector3 momentum = Vector3.zero;
		
		while (Utilities.IsTappingOrClicking()) {
			
			Vector3 newPosition = Utilities.GetNormalizedTapOrMousePosition();
			
			// Previous minus current pointer position moves the camera against the pointer, and
			// the iPad camera rotation turns screen axes into world axes.
			Vector3 dragOffset = Quaternion.AngleAxis(ModifyCameraForIPad.main.cameraRotation, Vector3.forward) * (lastMousePosition - newPosition);
			
			transform.position = new Vector3(transform.position.x + dragOffset.x * cameraDraggingMovementFactor, transform.position.y + dragOffset.y * cameraDraggingMovementFactor, transform.position.z);
			// OnResetZombie sets this ceiling to the zombie's Y plus 4; before that call it is 0.
			if (transform.position.y > cameraMaximumYPositionWhileDragging) {
				transform.position = new Vector3(transform.position.x, cameraMaximumYPositionWhileDragging, transform.position.z);
			}
			
			momentum = new Vector3(
					(lastMousePosition.x - newPosition.x) * cameraDraggingMovementFactor,
					(lastMousePosition.y - newPosition.y) * cameraDraggingMovementFactor,
					0
				) / Time.deltaTime;
			
			lastMousePosition = newPosition;
			
			RestrictCameraToBounds();
			
			yield return 0;
		}
		
		isSlidingAfterDragging = true;

		float t = 0;
		while (t < slowdownTimeAfterDragging) {
			var normT = t / slowdownTimeAfterDragging;
			// Momentum is in units per second and is scaled from full at t 0 down to zero at
			// slowdownTimeAfterDragging, so the slide eases out.
			transform.position += Vector3.Lerp(momentum * Time.deltaTime, Vector3.zero, normT);
			
			if (transform.position.y > cameraMaximumYPositionWhileDragging) {
				transform.position = new Vector3(transform.position.x, cameraMaximumYPositionWhileDragging, transform.position.z);
			}
			
			yield return 0;
			t += Time.deltaTime;
		}
	}
	
	public IEnumerator ReturnCameraToNeutral()
	{
		yield return new WaitForSeconds(delayAfterDragging);
		
		isSlidingAfterDragging = false;
		isDraggingCamera = false;
		SlowTrack(ZombieControl.main.body, 2);
	}
	
	public void OnResetZombie()
	{
		cameraMaximumYPositionWhileDragging = ZombieControl.main.body.position.y + 4;
	}
	
	public Vector3 offsetFromFollower
	{
		get {
			return m_offsetFromFollower;
		}
		set {
			// Stores not value itself but Utilities.MoveTowards of the old offset toward it, with
			// a step of Time.deltaTime times zombieLeadAdjustSpeed.
			m_offsetFromFollower = Utilities.MoveTowards(m_offsetFromFollower, value, Time.deltaTime * zombieLeadAdjustSpeed);
		}
	}
	
	public void BeginJump()
	{
		StopAllCoroutines();
		// StopAllCoroutines also ended tracking, dragging and the pending return, so their flags
		// are cleared here by hand.
		isSlowTracking = isDraggingCamera = isSlidingAfterDragging = false;
		StartCoroutine(JumpCoroutineY());
		StartCoroutine(JumpCoroutineX());
	}
	
	IEnumerator JumpCoroutineX()
	{
		while (ZombieControl.main.isInFlight) {
			// Takes the zombie's clamped fraction of zombieXMin..zombieXMax and maps it onto
			// cameraXMin..cameraXMax. With the defaults, a zombie at -2.28 gives 0.5 and a camera
			// X of about -3.02.
			float newX = Mathf.Clamp01((ZombieControl.main.body.position.x - zombieXMin) / (zombieXMax - zombieXMin)) * (cameraXMax - cameraXMin) + cameraXMin;
			
			transform.position = new Vector3(newX, jumpCamYPosition, transform.position.z);
			
			yield return 0;
		}
	}
	
	float jumpCamYPosition;
	float timeToWaitBeforeCheckingForPeak;
	Vector3 m_offsetFromFollower = Vector3.zero;
	IEnumerator JumpCoroutineY()
	{		
		jumpCamYPosition = ZombieControl.main.body.transform.position.y;
		yield return new WaitForSeconds(timeToWaitBeforeCheckingForPeak);
		
		while (true) {
			if (ZombieControl.main.body.transform.position.y > jumpCamYPosition + yOffsetForTopOfScreenPush) {
				jumpCamYPosition = ZombieControl.main.body.transform.position.y - yOffsetForTopOfScreenPush;
			}
			if (GetZombieLeadingPosition().y < jumpCamYPosition) {
				break;
			}
			if (ZombieControl.main.isCrashed) {
				break;
			}
			yield return 0;
		}
		
		Vector3 startingPosition = transform.position;
		{
			float t = 0;
			while (t < timeToTransitionToJumpBehavior) {
				float normT = t / timeToTransitionToJumpBehavior;
				jumpCamYPosition = Utilities.LerpWithType(LerpType.Sinerp, startingPosition.y, GetZombieLeadingPosition().y, normT);
				if (ZombieControl.main.isCrashed) {
					break;
				}
			
				yield return 0;
				t += Time.deltaTime;
			}
		}
		
		while (ZombieControl.main.isInFlight && !ZombieControl.main.isCrashed && !ZombieControl.main.isLanded) {
			jumpCamYPosition = GetZombieLeadingPosition().y;
			yield return 0;
		}
		
		// On a crash the full position eases from the lead point onto the body, then stays on the
		// body while crashed; LateUpdate restores Z to -13.
		if (ZombieControl.main.isCrashed) {
			Vector3 zombieLeadPositionAtStart = GetZombieLeadingPosition();
			float t = 0;
			while (t < timeToTransitionToCrashBehavior) {
				float normT = t / timeToTransitionToCrashBehavior;
				transform.position = Utilities.LerpWithType(LerpType.Sinerp, zombieLeadPositionAtStart, ZombieControl.main.body.position, normT);
				yield return 0;
				t += Time.deltaTime;
			}
			while (ZombieControl.main && ZombieControl.main.isCrashed) {
				transform.position = ZombieControl.main.body.transform.position;
				yield return 0;
			}
		}
	}
	
	Vector3 GetZombieLeadingPosition()
	{
		// Gives the body's position leadZombieBySeconds ahead, capped in length, and comparing
		// squared lengths avoids a square root. For example, velocity 10 with lead 1 and cap 3.5
		// gives an offset of 3.5.
		Vector3 velocityOffset = ZombieControl.main.body.rigidbody.velocity * leadZombieBySeconds;
		if (velocityOffset.sqrMagnitude > maxDistanceFromZombieInertia * maxDistanceFromZombieInertia) {
			velocityOffset = velocityOffset.normalized * maxDistanceFromZombieInertia;
		}
		return ZombieControl.main.body.transform.position + velocityOffset;
	}
	
	void RestrictCameraToBounds()
	{
		transform.position = RestrictPointToBounds(transform.position);
	}
	
	Vector3 RestrictPointToBounds(Vector3 src)
	{
		// Viewport corner (1,1) minus the camera position gives the view's half width and half
		// height in world units.
		Vector3 outsetVector = myCamera.ViewportToWorldPoint(new Vector3(1, 1, 0)) - myCamera.transform.position;
		outsetVector = new Vector3(
			Mathf.Abs(outsetVector.x),
			Mathf.Abs(outsetVector.y),
			outsetVector.z
		);
		
		// Shrinks the box by a full view size per axis so the camera centre keeps the whole view
		// inside. For example, a box width of 20 with a half-width of 5 leaves a centre range of
		// 10.
		var constraintsBounds = new Bounds(
			constraints.bounds.center,
			new Vector3(
				constraints.bounds.size.x - outsetVector.x * 2,
				constraints.bounds.size.y - outsetVector.y * 2,
				constraints.bounds.size.z
			)
		);
		
		if (!constraintsBounds.Contains(src)) {
			return new Vector3(
				Mathf.Clamp(src.x, constraintsBounds.min.x, constraintsBounds.max.x),
				Mathf.Clamp(src.y, constraintsBounds.min.y, constraintsBounds.max.y),
				Mathf.Clamp(src.z, constraintsBounds.min.z, constraintsBounds.max.z)
			);
		}
		
		return src;
	}
	
	void ApplyExplosionShake()
	{
		Vector3 shake = Vector3.zero;
		if (Time.time < shakeUntilTime) {
			shake = Random.onUnitSphere * shakeMagnitude;
			shakeMagnitude -= shakeChangeRate * Time.deltaTime;
		}
		
		transform.position += shake;
	}
}
