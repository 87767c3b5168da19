/*
 * Destroys its game object timeOut seconds after Awake, and can first detach its children so they
 * remain.
 */
using UnityEngine;

[System.Serializable]
public class TimedObjectDestructor : MonoBehaviour
{
		public float timeOut = 1.0f;
		public bool detachChildren = false;

		public void Awake ()
		{
				Invoke ("DestroyNow", timeOut);
		}

		public void DestroyNow ()
		{
				if (detachChildren) {
						transform.DetachChildren ();
				}
				DestroyObject (gameObject);
		}
}
