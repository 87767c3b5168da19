/*
 * Reacts to colliders that enter this oil trigger when their layer is in defaultSplashForLayers.
 * The zombie, meaning its own collider or a direct child of its transform, lands in oil unless it
 * has crashed, and its splashes and sounds are chosen by landing angle. Any other body is matched
 * by momentum instead, and is skipped if it lands too near a recent splash. Recent points live in
 * splashPositions, which a coroutine started in Start clears every half second. The static main,
 * set in Awake, gives other scripts such as GetOilyContainer the layer check and the oily suffix.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Oil Container splashes an oily substance onto colliders with this script
/// OilContainer also splashes when Zombie collides with it.
/// use the BroadcastMessage() function to use the GetOily() function on other objects in the same manner
/// </summary>
public class OilContainer : MonoBehaviour 
{
	public static OilContainer main;
	public LayerMask defaultSplashForLayers = 0;
	public float offsetZombieYPos = 1.15f;
	public float zombieMassMultiplier = 10f;
	public SplashParticleSettings[] allSpashes;
	public SplashSoundRange[] allSounds;
	public string oilyStringSuffix = "_Oily";
	public float spawnableWidth = 50f; // How wide is the spot where these splashes can show up?
	/// <summary>
	/// Landing points of recent object splashes. Because ResetSplashedColliders empties this list
	/// every half second, an entry only blocks new splashes for the rest of that window.
	/// </summary>
	public List<Vector3> splashPositions = new List<Vector3>();
	public float minDistanceBetweenSplashes = 1f;
	void Awake()
	{
		main = this;
	}
	void Start()
	{
		StartCoroutine("ResetSplashedColliders");
	}
	IEnumerator ResetSplashedColliders() 
	{ // Kinda arbitrary. Must be high enough so that erratic movements cause splashes properly, but low enough so that the oil doesn't "run out."
		while(true)
		{
			if(splashPositions.Count > 0)
			{
				splashPositions.Clear();
			}
			yield return new WaitForSeconds(0.5f);
		}
	}
	void OnTriggerEnter(Collider c)
	{
		if(!IsInLayerMask(c.gameObject, defaultSplashForLayers))
		{
			return; // Colliders aren't in the default layer mask: nothing should happen.
		}
		bool colliderIsZombie = c == ZombieControl.main.collider || 
								c.transform.parent == ZombieControl.main.transform;
		if(colliderIsZombie) // The zombie is already oily
		{
			if(!ZombieControl.main.isCrashed)
			{
				ZombieControl.main.LandInOil(new Vector3(c.transform.position.x, transform.position.y + offsetZombieYPos, c.transform.position.z));
			}
			SpawnSplashForZombie(c);
		}
		else
		{
			SpawnSplashForObject(c);
		}
	}
	private void SpawnSplashForZombie(Collider c)
	{
		// The landing angle is divided by 90, so 45 degrees becomes 0.5 and falls inside the
		// default 0..0.5 range. Both bounds are inclusive, so every matching entry fires, and
		// overlapping ranges spawn several splashes and sounds.
		float angle = ZombieControl.main.CalculateLandingAngle() / 90f;
		foreach(SplashParticleSettings splash in allSpashes)
		{
			if(angle >= splash.minimumZombieAngle 
				&& angle <= splash.maximumZombieAngle)
			{
				SpawnSplash(splash, c);
			}
		}
		foreach(SplashSoundRange sound in allSounds)
		{
			if(angle >= sound.minimumZombieAngle 
				&& angle <= sound.maximumZombieAngle)
			{
				PlaySound(sound);
			}
		}
	}
	private void SpawnSplashForObject(Collider c)
	{
		Vector3 newLandingPosition = new Vector3(c.transform.position.x, transform.position.y + offsetZombieYPos, c.transform.position.z);
		// A point within minDistanceBetweenSplashes of any splash recorded in the current half
		// second is dropped along with its sound. With the default of 1, a second hit 0.8 away
		// makes no splash.
		foreach(Vector3 position in splashPositions)
		{
			if(Mathf.Abs(Vector3.Distance(newLandingPosition, position)) < minDistanceBetweenSplashes)
			{
				return;
			}
		}
		splashPositions.Add(newLandingPosition);
		float mass = c.attachedRigidbody.mass;
		float velocity = c.attachedRigidbody.velocity.magnitude;
		// Momentum picks the entries: a mass of 2 at speed 3 gives 6, which is inside the default
		// 0..10 size range.
		float momentum = mass * velocity;
		
		foreach(SplashParticleSettings splash in allSpashes)
		{
			if(momentum >= splash.minimumSize 
				&& momentum <= splash.maximumSize)
			{
				SpawnSplash(splash, c);
			}
		}
		foreach(SplashSoundRange sound in allSounds)
		{
			if(momentum >= sound.minimumSize 
				&& momentum <= sound.maximumSize)
			{
				PlaySound(sound);
			}
		}
	}
	private void SpawnSplash(SplashParticleSettings splash, Collider c)
	{
		if(splash.splashParticles == null)
		{
			return;
		}
		// Keeps splashes inside the drawn strip. With the container at x 0 and a width of 50, a
		// collider at x 30 spawns its splash at x 25.
		float xPos = Mathf.Clamp(c.transform.position.x, transform.position.x - spawnableWidth /2f, transform.position.x + spawnableWidth /2f);
		GameObject particles = Instantiate
		(
			splash.splashParticles, 
			new Vector3(xPos, (transform.position.y + offsetZombieYPos), c.transform.position.z),
			splash.splashParticles.transform.rotation
			) as GameObject;
		GameObject sequence = Instantiate
		(
			splash.splashSequence, 
			new Vector3(xPos, (transform.position.y + offsetZombieYPos), c.transform.position.z),
			splash.splashSequence.transform.rotation
			) as GameObject;
		ParticleSystem par = particles.GetComponent<ParticleSystem>();
		// Zeroing the delay makes the prefab's burst start at once. The particles live 8 seconds
		// and the sequence lives 4.
		par.startDelay = 0f;
		par.Play();
		Destroy(particles, 8f);
		Destroy(sequence, 4f);
	}
	private void PlaySound(SplashSoundRange sound)
	{
		audio.PlayOneShot(sound.clip);
	}
	public bool IsInLayerMask(GameObject obj, LayerMask layerMask) 
	{
		// Layer 8 becomes bit 256, and the object matches when that bit is also set in the mask.
		int objLayerMask = (1 << obj.layer); // Check if layer and layerMask intersect.
		if ((layerMask.value & objLayerMask) != 0) 
		{
			return true;
		}
		return false;
	}
	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.white;
		// Draws the spawn strip using the collider's height and depth, but with spawnableWidth as
		// its width.
		Vector3 oilSize = collider.bounds.size;
		oilSize.x = spawnableWidth;
		Gizmos.DrawWireCube(transform.position, oilSize);
	}
}
[System.Serializable]
public class SplashSoundRange
{
	public AudioClip clip;
	public float minimumSize = 0f;
	public float maximumSize = 10f;
	public float minimumZombieAngle = 0f;
	public float maximumZombieAngle = 0.5f;
	public LayerMask splashForLayers;
	public float volumeAtMinimum = 0.1f;
	public float volumeAtMaximum = 0.9f;
}
[System.Serializable]
public class SplashParticleSettings
{
	public GameObject splashParticles;
	public GameObject splashSequence;
	public AudioClip splashSound;
	public float minimumSize = 0f;
	public float maximumSize = 10f;
	public float minimumZombieAngle = 0f;
	public float maximumZombieAngle = 0.5f;
	
}
