/*
 * Plays a random clip from allClips on its AudioSource after a random delay, and does nothing
 * while the agent page shows. With includeClipDurationInDelay the clip's length is added, so the
 * delay counts from the clip's end.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class PlayRandomSounds : MonoBehaviour 
{
	private float timeWeStartTheNextClip = 0;
	public float minimumDelayBetweenClips = 2;
	public float maximumDelayBetweenClips = 4;
	public AudioClip[] allClips;
	public bool includeClipDurationInDelay = true;
	
	void Update () 
	{
		if(AgentPageController.main.IsAgentPageShowing())
		{
			return;	
		}
		if (Time.time > timeWeStartTheNextClip && allClips != null && allClips.Length > 0)
		{
			timeWeStartTheNextClip = Time.time + Random.Range(minimumDelayBetweenClips, maximumDelayBetweenClips);
			AudioClip chosenClip = allClips[Random.Range(0, allClips.Length)];
			if (chosenClip != null)
			{
				audio.PlayOneShot(chosenClip);
				if (includeClipDurationInDelay)
				{
					timeWeStartTheNextClip += chosenClip.length;
				}
			}
		}
	}
}
