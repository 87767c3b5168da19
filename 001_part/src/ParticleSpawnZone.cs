/*
 * Settings read by ParticleSpawnMaster for hits inside this object's collider bounds, which is why
 * a Collider is required.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class ParticleSpawnZone : MonoBehaviour 
{
	public GameObject theseParticles;
	
	public bool scaleNumberOfParticlesWithForce = false;
	public float minimumForceRequiredToSpawn = 3;
	public float ceilingForce = 10;
	public float minParticles = 1;
	public float maxParticles = 100;

	public SplashSoundRange[] allSounds;
	public bool restartSoundEachSpawn = false;
}
