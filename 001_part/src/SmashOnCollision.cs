using UnityEngine;
using System.Collections;

/// <summary>
/// Breaks apart into the fragments prefab when hit hard enough; softer hits can play a quieter
/// sound and spawn an object.
/// </summary>
public class SmashOnCollision : MonoBehaviour
{
	public GameObject fragments;
	public AudioClip impactSound;
	public float destructionForce = 5;
	public bool destructible = true;
	private bool done = false;
	public bool tellLevelToCreateExplosionHere = false;
	public float lesserSoundForceMinimum = 1f;
	public float lesserSoundVolumeMin = 0;
	public float lesserSoundVolumeMax = 1f;
	public AudioClip lesserImpactSound;
	public bool switchToRigidbodyOnImpact = false; // Example: stumps of trees
	public bool killAnimationOnImpact = false;
	public GameObject spawnObjectOnLesserImpact;
	public bool destroyAfterSeconds = false;
	public float destroyAfterAmountOfSeconds = 30f;

	void Start()
	{
		StartCoroutine(DesdroyAfterSeconds());
	}
	void OnCollisionEnter (Collision c)
	{
		// Squared speeds are compared against squared thresholds, so no square root is needed;
		// destructionForce 5 means a relative speed above 5.
		float relativeVelocitySqrMag = c.relativeVelocity.sqrMagnitude;

		if (!done && relativeVelocitySqrMag > destructionForce * destructionForce && destructible)
		{
			if(fragments)
			{
				Instantiate(fragments, this.transform.position, fragments.transform.rotation);
			}
			// Destroy takes effect at the end of the frame, so the lines below still run, and done
			// stops a second collision in the same frame from counting twice.
			Destroy(this.gameObject);
			ZombieControl.main.smashedObjectsCount++;
			if(impactSound)
			{
				MyPlayClipAtPoint(impactSound, this.transform.position, 10f);
			}
			done = true;
			 
		}
		else if (!done && lesserImpactSound && relativeVelocitySqrMag > lesserSoundForceMinimum * lesserSoundForceMinimum)
		{
			// The speed runs from the lesser threshold to the destruction threshold, so with
			// thresholds 1 and 5 a speed of 3 gives half way between the volumes.
			float speedFraction = (Mathf.Sqrt(relativeVelocitySqrMag) - lesserSoundForceMinimum) / (destructionForce - lesserSoundForceMinimum);
			MyPlayClipAtPoint(lesserImpactSound, this.transform.position, 10f, Mathf.Lerp(lesserSoundVolumeMin, lesserSoundVolumeMax, speedFraction));
			if(spawnObjectOnLesserImpact)
			{
				Instantiate(spawnObjectOnLesserImpact, transform.position, Quaternion.identity);
			}
			
		}
		// Runs on every collision, including the one that destroys the object.
		if(switchToRigidbodyOnImpact)
		{
			if(rigidbody)
			{
				rigidbody.isKinematic = false;
			}
		}
		if(killAnimationOnImpact)
		{
			Animation[] anims = this.GetComponentsInChildren<Animation>(); // Gets all animation components in its children instead of just normal animation component on itself
			foreach(Animation anim in anims)
			{
				anim.Stop();
			}
		}
	}
	 
	void MyPlayClipAtPoint(AudioClip mySound, Vector3 position, float range, float volume = 1f)
	{
		// A separate emitter is used so the sound outlives this object when it is destroyed on
		// impact.
		GameObject audioEmitter = new GameObject("Smash Sound Clip");
		audioEmitter.transform.position = position;
		AudioSource audioSource = (AudioSource)audioEmitter.AddComponent(typeof(AudioSource));
		audioSource.minDistance = range;
		audioSource.PlayOneShot(mySound);
		audioSource.volume = volume;
		// The emitter is removed once the clip has finished playing.
		Destroy(
			audioEmitter, 
			mySound.length
			);
	}
	IEnumerator DesdroyAfterSeconds()
	{
		if(destroyAfterSeconds)
		{
			yield return new WaitForSeconds(destroyAfterAmountOfSeconds);
			// Needs an AudioSource on this object; the fragments appear 0.1 seconds before the
			// object goes away.
			audio.PlayOneShot(impactSound);
			if(fragments)
			{
				Instantiate(fragments, this.transform.position, fragments.transform.rotation);
			}
			yield return new WaitForSeconds(0.1f);
			Destroy(this.gameObject);
		}
		else // Unecessary to use a bool in this way. I just didn't want to mess with the internal order in which anything is activated.
		{
			destroyAfterSeconds = false;
		}
	}
}
