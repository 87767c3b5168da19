/*
 * Destroys its object once its screen position leaves the pixel rectangle on either axis; Z is
 * ignored, and a point exactly on an edge is kept.
 */
using UnityEngine;

public class DestroyWhenOffScreen : MonoBehaviour
{
	void Update ()
	{
		var screenPosition = Camera.main.WorldToScreenPoint(transform.position);
		if (screenPosition.x < 0) {
			Destroy(this.gameObject);
		}
		if (screenPosition.y < 0) {
			Destroy(this.gameObject);
		}
		if (screenPosition.x > Screen.width) {
			Destroy(this.gameObject);
		}
		if (screenPosition.y > Screen.height) {
			Destroy(this.gameObject);
		}
	}
}
