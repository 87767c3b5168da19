/*
 * Runs a timed slow-motion episode. The SlowMo coroutine calls ProcessSlowMotion each frame while
 * real time is within slowMotionDuration of slowMotionBegan. After that it keeps processing for a
 * short tail so the overlay can fade out. ProcessSlowMotion sets timeScale and fixedDeltaTime and
 * eases an overlay opacity using unscaled time. That opacity drives the child sprite tint, the
 * pitch of scene audio sources, and the start and end sounds. A fresh tap, or
 * EndSlowMoWithBackAnimation, ends the episode early by moving slowMotionBegan back.
 */
using System.Collections;
using UnityEngine;

public class SlowMotion : MonoBehaviour {
    public static SlowMotion main;
	
    public float opacityChangeRate = 1.0f;
	private float previousOpacity = 1.0f;

	public float targetOpacity = 0.6f;
	
	public float slowMotionTimeScale = 1.0f;
	/// <summary>
	/// Starting far in the past keeps isSlowMotion false until slowMotionBegan is set.
	/// </summary>
	public float slowMotionBegan = -9999.0f;
	public float slowMotionDuration = 5.0f;
	
	private tk2dSprite[] allChildSprites;
	private AudioSource[] allAudioSources;
	
	public float currentOpacity;
	public bool isSlowMotion;
	
	float previousRealtimeFrame;
	/// <summary>
	/// Unscaled frame time, updated only while ProcessSlowMotion is being called.
	/// </summary>
	public static float realDeltaTime;

    public AudioClip slowMotionBeginsClip;
    public AudioClip slowMotionEndsClip;

    public Transform corner_TL;
    public Transform corner_TR;
    public Transform corner_BL;
    public Transform corner_BR;

    public Camera myCamera;
    bool wasTapping;
		
	void Awake()
	{
        main = this;
	}
	
	// Use this for initialization
	void Start()
	{
		allChildSprites = GetComponentsInChildren<tk2dSprite>();
		
		for (int i = 0; i < allChildSprites.Length; i++) {
			allChildSprites[i].gameObject.active = false;
		}
		
		allAudioSources = Object.FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
		
		previousOpacity = currentOpacity;
	}

	bool ProcessSlowMotion() {

        // Only the first frame of a tap ends slow motion; holding the tap does not trigger it
        // again.
        if (Utilities.IsTappingOrClicking()) {
			if (wasTapping == false && isSlowMotion == true) {
				EndSlowMoWithBackAnimation();
			}

			wasTapping = true;
		}
		else {
			wasTapping = false;
		}
		
		// Moved here to initialize before anything else is set
		realDeltaTime = Time.realtimeSinceStartup - previousRealtimeFrame;
		previousRealtimeFrame = Time.realtimeSinceStartup;
		
		bool previousIsSlowMotion = isSlowMotion;
		
		// For example, if slowMotionBegan is 100 and the duration is 5, slow motion lasts while
		// realtimeSinceStartup is below 105.
		isSlowMotion = Time.realtimeSinceStartup < slowMotionBegan + slowMotionDuration;
		
        // Requires Dialog.main whenever an episode ends.
        if (previousIsSlowMotion /* WasInSlowmo now has ended */ && isSlowMotion == false)
            Dialog.main.DismissActiveDialog();
	
		
		Time.timeScale = ((isSlowMotion == true) ? slowMotionTimeScale : 1.0f);
        // Physics steps ten times as often per game second during slow motion.
        Time.fixedDeltaTime = ((isSlowMotion == true) ? 0.002f : 0.02f);
		
		// Driven by real time, so the fade speed does not depend on the slowed timeScale.
		currentOpacity = Utilities.MoveTowards(currentOpacity, (isSlowMotion == true) ? targetOpacity : 0.0f, opacityChangeRate * realDeltaTime);
		
		if (previousOpacity != currentOpacity) {
			// Edge trigger start & end sounds
			if (Time.time > 0.1f) {

                // A previousOpacity of 0 marks the first frame of a fade-in, and a currentOpacity
                // of 0 marks the frame the fade-out completes. No sound plays in the first 0.1 s
                // of game time.
                if (previousOpacity == 0 && slowMotionBeginsClip)
                    audio.PlayOneShot(slowMotionBeginsClip);

                if (currentOpacity == 0 && slowMotionEndsClip)
                    audio.PlayOneShot(slowMotionEndsClip);
			}
			
			// Update all cached audio sources if it's a new slowo
			if (previousOpacity == 0)
				allAudioSources = Object.FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
			
			
			// Update fint of all sprites (using cached sprite array)
			for (int i = 0; i < allChildSprites.Length; i++) {
				if (currentOpacity == 0) {
					allChildSprites[i].gameObject.active = false;
				} else {
					if (previousOpacity == 0) {
						allChildSprites[i].gameObject.active = true;
					}
					
					allChildSprites[i].color = new Color(1,1,1, currentOpacity);
				}
			}
			
			
			
			// Update tone of all cached audio sources
			float pitch = Mathf.Lerp(1.0f, 0.3f, (currentOpacity / targetOpacity));
			for (int i = 0; i < allAudioSources.Length; i++) {
				if (allAudioSources[i] && allAudioSources[i] != this.audio)
					allAudioSources[i].pitch = pitch;
			}
		}
		
		previousOpacity = currentOpacity;
		
		return isSlowMotion;
	}
		
	public IEnumerator SlowMo() {
		
		// if player is in flight or crashed, slow motion starts right away
		if (ZombieControl.main.isInFlight || ZombieControl.main.isCrashed) {
			slowMotionBegan = Time.realtimeSinceStartup;
		}
		
		animation.Play();
		
		// The real-time step restarts here, so the first one does not span the time since the last
		// episode.
		previousRealtimeFrame = Time.realtimeSinceStartup;
		
		while (ProcessSlowMotion()) {
			yield return null;
		}
		
		float opacityResetCtr = 0.0f;
		
		// The tail lasts opacityChangeRate * 2 seconds of game time, for example 2 s at a rate of
		// 1. By then timeScale is back to 1.
		while (opacityResetCtr < opacityChangeRate * 2.0f) {
			
			opacityResetCtr += Time.deltaTime;
			
			ProcessSlowMotion();
		
			yield return null;
		}

		// Hides every sprite at the end, wherever the fade happens to stand.
		for (int i = 0; i < allChildSprites.Length; i++)
		{
			allChildSprites[i].color = new Color(1, 1, 1, currentOpacity);
			allChildSprites[i].gameObject.active = false;
		}
		
		Debug.Log("SLOW MO OVER");
	}
	
	
    /// <summary>
    /// Puts the window's end at the current moment, so the next ProcessSlowMotion call ends the
    /// episode and lets the fade-out run.
    /// </summary>
    public void EndSlowMoWithBackAnimation() {
        slowMotionBegan = Time.realtimeSinceStartup - slowMotionDuration;
    }
}
