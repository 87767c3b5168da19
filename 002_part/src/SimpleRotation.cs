using UnityEngine;

[System.Serializable]
public class SimpleRotation : MonoBehaviour
{
		/// <summary>
		/// Degrees per second, scaled by deltaTime so speed ignores frame rate.
		/// </summary>
		public int rotationSpeed = 30;

		public void Update ()
		{	// Rotate my game object around its Z axis by rotationSpeed value
				transform.Rotate (0, 0, Time.deltaTime * rotationSpeed);
		}
}
