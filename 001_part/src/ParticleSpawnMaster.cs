/*
 * Singleton that turns hits into particle bursts and splash sounds. Collision contacts whose
 * normal is within 30 degrees of down use the roof particle. Other contacts are checked against
 * the bounds of child ParticleSpawnZones, and each matching zone emits its own particles and
 * sounds. The fallback particle is used only when no zone contains the point. Particle objects are
 * reused: Emit moves the one given object to the hit and emits from it.
 */
using UnityEngine;

public class ParticleSpawnMaster : MonoBehaviour 
{
	public static ParticleSpawnMaster main;
	public GameObject fallbackParticle;
	public GameObject roofHitParticle;
	private ParticleSpawnZone[] allZones;
	public int fallbackParticleCount = 3;
	public int roofhitParticleCount = 3;
	
	void Awake()
	{
		main = this;
	}
	
	void Start () 
	{
		allZones = GetComponentsInChildren<ParticleSpawnZone>();
	}
	
	public void SpawnFor(Collision col)
	{
		for (int i = 0; i < col.contacts.Length; i++)
		{
			if (Vector3.Angle(col.contacts[i].normal, Vector3.down) < 30)
			{
				Emit(roofHitParticle, col.contacts[i].point, roofhitParticleCount); // hit under the roof
			}
			else
			{
				// Every non-roof contact passes the whole collision's impact force, not a
				// per-contact share.
				SpawnFor(col.contacts[i].point, col.impactForceSum.magnitude);
			}
		}
	}

	public void SpawnFor(Vector3 thisPosition, float forceOfHit)
	{
		bool insideZone = false;
		for (int i = 0; i < allZones.Length; i++)
		{
			if (allZones[i].collider.bounds.Contains(thisPosition))
			{
				insideZone = true;
				if (forceOfHit > allZones[i].minimumForceRequiredToSpawn)
				{
					GameObject particles = allZones[i].theseParticles;
					
					if (allZones[i].scaleNumberOfParticlesWithForce)
					{
						// Example: minimum force 3, ceiling 10 and a hit of 6.5 give t = 0.5; with
						// 1 to 100 particles Lerp returns 50.5, cast to 50. Mathf.Lerp clamps t,
						// so hits above the ceiling give maxParticles.
						Emit(particles, thisPosition, (int)Mathf.Lerp(allZones[i].minParticles, allZones[i].maxParticles, ((forceOfHit - allZones[i].minimumForceRequiredToSpawn)/(allZones[i].ceilingForce - allZones[i].minimumForceRequiredToSpawn))));
					}
					else
					{
						Emit(particles, thisPosition, (int)allZones[i].minParticles);
					}
					
					if (allZones[i].allSounds != null && allZones[i].allSounds.Length > 0)
					{
						foreach (SplashSoundRange sound in allZones[i].allSounds)
						{
							// Both bounds are exclusive, so a force exactly at minimumSize or
							// maximumSize plays nothing for that range.
							if (forceOfHit > sound.minimumSize && forceOfHit < sound.maximumSize)
							{
								float desiredVolume = Mathf.Lerp(sound.volumeAtMinimum, sound.volumeAtMaximum, (forceOfHit - sound.minimumSize) / (sound.maximumSize - sound.minimumSize));
								AudioSource.PlayClipAtPoint(sound.clip, thisPosition, desiredVolume);
							}
							else
							{
								Debug.Log("Sound "+sound.clip.name+" was not in force range");
							}
						}
					}
				}
			}
		}
		
		if (insideZone == false)
		{
			Emit(fallbackParticle, thisPosition, fallbackParticleCount);
		}
	}
	
	private void Emit(GameObject go, Vector3 thisPosition, int count)
	{
		go.transform.position = thisPosition;
		ParticleEmitter emitter = go.particleEmitter;
		if (emitter)
		{
			emitter.Emit(count);
		}

		ParticleSystem particleSystem = go.GetComponent<ParticleSystem>();
		if (particleSystem)
		{
			particleSystem.Emit(count);
		}
	}
}
