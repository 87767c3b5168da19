/*
 * Plays the attached audio source when another collider enters this trigger.
 */
using UnityEngine;

[System.Serializable]
public class AudioPlay : MonoBehaviour
{
		public AudioClip otherSound;

		public void OnTriggerEnter (Collider other)
		{
				audio.Play ();
		}
}
