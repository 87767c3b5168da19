/*
 * Fades looping wind clips in and out by the zombie's flight speed. Start gives each
 * WindSoundRange that has a clip its own child AudioSource. Each frame, Update works out a target
 * volume from where the speed sits in that entry's range and eases the source toward it, or toward
 * silence outside the range. Playback is started and stopped around zero volume, and nothing
 * updates while the agent page is showing.
 */
using UnityEngine;

/// <summary>
/// Control wind sounds by zombie speed / player speed.
/// </summary>
public class WindSounds : MonoBehaviour
{
	public WindSoundRange[] allSounds;
	private AudioSource[] allSoundSources;
	public float clipVolumeChangeRatePerSecondUp = 2f;
	public float clipVolumeChangeRatePerSecondDown = 2f;
	// Use this for initialization
	void Start ()
	{
		// Entries without a clip keep a null source, and Update skips them by checking the clip
		// again.
		allSoundSources = new AudioSource[allSounds.Length];
		for(int i = 0; i < allSounds.Length; i++)
		{
			if(allSounds[i].clip == null)
			{
				Debug.LogWarning("Warning: the wind sound at index " + i + " does not have a clip assigned!");
				continue;
			}
			GameObject audioContainer = new GameObject("Wind Sound (" + allSounds[i].clip.name + ")");
			audioContainer.transform.parent = transform;
			audioContainer.transform.localPosition = Vector3.zero;
			allSoundSources[i] = audioContainer.AddComponent<AudioSource>();
			allSoundSources[i].clip = allSounds[i].clip;
			allSoundSources[i].rolloffMode = AudioRolloffMode.Linear;
			// Within 300 units the sources play at full volume, fading linearly to silence at
			// 1000.
			allSoundSources[i].minDistance = 300;
			allSoundSources[i].maxDistance = 1000;
			allSoundSources[i].loop = true;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(AgentPageController.main.IsAgentPageShowing()) { return; } // Don't bother updating
		for(int i = 0; i < allSounds.Length; i++)
		{
			if(allSounds[i].clip != null)
			{
				bool isZombieInSpeedRange = false;
				float speedFraction = 0f;
				if(ZombieControl.main != null && ZombieControl.main.isInFlight)
				{
					float zombieSpeed = ZombieControl.main.rigidbody.velocity.magnitude;
					// Both speed bounds are exclusive, so a speed exactly equal to minSpeed or
					// maxSpeed fades the sound out.
					if(zombieSpeed > allSounds[i].minSpeed && zombieSpeed < allSounds[i].maxSpeed)
					{
						isZombieInSpeedRange = true;
					}
					// speedFraction is passed to Lerp, which clamps it to 0..1; for a range of 10 to
					// 20, speed 15 gives speedFraction 0.5, halfway between the two volumes.
					speedFraction = (zombieSpeed - allSounds[i].minSpeed) / (allSounds[i].maxSpeed - allSounds[i].minSpeed);
				}
				
				float volumeToBeAt = Mathf.Lerp(allSounds[i].clipVolumeAtMin, allSounds[i].clipVolumeAtMax, speedFraction);
				float rate = isZombieInSpeedRange 
					? clipVolumeChangeRatePerSecondUp 
					: clipVolumeChangeRatePerSecondDown;
				// The step passed is rate times deltaTime, which makes the two rates per-second
				// values. Outside the speed range, the target is 0 and the down rate applies.
				allSoundSources[i].volume = Utilities.MoveTowards(allSoundSources[i].volume, isZombieInSpeedRange ? volumeToBeAt : 0f, rate * Time.deltaTime);
				
				// Stopping at zero and restarting above it keeps silent loops from playing.
				if(allSoundSources[i].isPlaying && allSoundSources[i].volume == 0)
				{
					allSoundSources[i].Stop();
				}
				if(!allSoundSources[i].isPlaying && allSoundSources[i].volume > 0)
				{
					allSoundSources[i].Play();
				}
			}
		}
	}
}
[System.Serializable]
public class WindSoundRange
{
	public AudioClip clip;
	public float minSpeed;
	public float maxSpeed = 1f;
	public float clipVolumeAtMin = 1f;
	public float clipVolumeAtMax = 1f;
}
