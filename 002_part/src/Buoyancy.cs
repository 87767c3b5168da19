/*
 * Adds a damped upward force against gravity while the buoyancy point is less than floatHeight
 * above waterLevel.
 */
using UnityEngine;

[System.Serializable]
public class Buoyancy : MonoBehaviour
{
	public float waterLevel = -14.2f;
	public float floatHeight = 1.0f;
	public Vector3 buoyancyCentreOffset;
	public float bounceDamp = 0.15f;
	public float minX = -5.6f;
	public float maxX = -0.3f;

	
	public void FixedUpdate ()
	{
		// No buoyancy is applied outside the open x range between minX and maxX.
		if (transform.position.x <= minX || transform.position.x >= maxX) {
			return;
		}
		Vector3 actionPoint = transform.position + transform.TransformDirection (buoyancyCentreOffset);
		// For example, y -13.7 with waterLevel -14.2 and floatHeight 1 gives 0.5.
		var forceFactor = 1f - ((actionPoint.y - waterLevel) / floatHeight);
		if (forceFactor > 0f) {
			var uplift = -Physics.gravity * (forceFactor - rigidbody.velocity.y * bounceDamp);
			rigidbody.AddForceAtPosition (uplift, actionPoint);
		}
	}
}
