/*
 * Fades the crowd AudioSource each frame toward a volume chosen by game state. The menu wins
 * first, then the zombie in flight, then the zombie ready to launch, else the default, and an open
 * agent page forces zero. Each frame's step is changeRatePerSecond * deltaTime.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class CrowdSounds : MonoBehaviour 
{
	public float volumeDuringMenu = 0.7f;
	public float volumeDuringJump = 0.2f;
	public float volumeWhenOnPlatform = 0.5f;
	public float volumeAtOtherTimes = 0.5f;
	public float changeRatePerSecond = 1;
	
	void Update () 
	{
		float desiredVolume = volumeAtOtherTimes;
		if (InGameMenuController.main.isMenuShowing)
		{
			desiredVolume = volumeDuringMenu;
		}
		else if (ZombieControl.main && ZombieControl.main.isInFlight)
		{
			desiredVolume = volumeDuringJump;
		}
		else if (ZombieControl.main && ZombieControl.main.canBeLaunched)
		{
			desiredVolume = volumeWhenOnPlatform;
		}
		
		if (AgentPageController.main.IsAgentPageShowing())
		{
			desiredVolume = 0;
		}
		
		audio.volume = Utilities.MoveTowards(audio.volume, desiredVolume, changeRatePerSecond * Time.deltaTime);
	}
}
