/*
 * Holds a horizontal wind velocity that Set rerolls within a range. FixedUpdate passes it to the
 * zombie during flight, while LateUpdate refreshes the label and arrows only when the value
 * changes and keeps the object on matchPosition.
 */
using UnityEngine;

/// <summary>
/// Applies wind to the zombie while in flight and shows its strength and direction.
/// </summary>
public class Wind : MonoBehaviour 
{
	public static Wind main;
	public tk2dTextMesh myText;
	public tk2dSprite leftArrow;
	public tk2dSprite rightArrow;
	public Vector3 velocity = Vector3.zero;
	public float multiplierWhileContracted = 0.5f;
	public float forceMultiplier = 1f;
	public Transform matchPosition;
	public bool manualOverrideMode;
	
	private Vector3 previousValue;

	void Awake()
	{
		main = this;
	}
	public void Set (float min, float max)
	{
		velocity = new Vector3(Random.Range(min, max), 0f, 0f);
	}
	void FixedUpdate()
	{
		// Wind acts only mid-flight: after launch and before grounding. A contracted zombie gets
		// the velocity scaled by multiplierWhileContracted.
		if(ZombieControl.main && ZombieControl.main.isInFlight && !ZombieControl.main.canBeLaunched && !ZombieControl.main.isGrounded)
		{
			if(ZombieControl.main.isContracted)
			{
				ZombieControl.main.ApplyWind(velocity * multiplierWhileContracted);
			}
			else
			{
 				ZombieControl.main.ApplyWind(velocity);
			}
		}
	}
	void LateUpdate()
	{
		if(previousValue != velocity && myText)
		{
			// The label shows only the magnitude, and the "#.0" format drops a leading zero, so
			// 0.5 reads ".5". The arrows carry the direction.
			myText.text = Mathf.Abs(velocity.x).ToString("#.0");
			if(leftArrow)
			{
				leftArrow.gameObject.active = velocity.x < 0f;
			}
			if(rightArrow)
			{
				rightArrow.gameObject.active = velocity.x > 0f;
			}
			previousValue = velocity;
		}
		if(matchPosition)
		{
			transform.position = matchPosition.position;
		}
	}
}
