/*
 * Every frame, moves this transform part of the way toward the target, so it follows with
 * smoothing.
 */
using UnityEngine;

[System.Serializable]
public class HuboCamera : MonoBehaviour
{
		public Transform target;
		public float smooth;

		public HuboCamera ()
		{
				smooth = 5.0f;
		}

		public void Update ()
		{
				transform.position = Vector3.Lerp (transform.position, target.position, Time.deltaTime * smooth);
		}
}
