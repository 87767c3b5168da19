/*
 * Plays named animations and sounds on judge characters. The static SetJudgeAnimations sends a
 * name to every instance, or only to the one whose myIndex matches, through a shared array found
 * by scene search. Set plays the name's one-shot sound, ends the previous looping sound and starts
 * the new one. It then restarts a coroutine that plays lastAnim+"_Reverse" and then the new name,
 * waiting out each clip's length. Head Animation clips are looked up by the bare name, while body
 * and sprite clips are looked up with prefix prepended.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class JudgeAnimationControl : MonoBehaviour {
	/// <summary>
	/// Only SetAnimRaw updates this, so it holds the last name that actually played; starting at
	/// "OffScreen" makes the first Set try "OffScreen_Reverse".
	/// </summary>
	public string lastAnim = "OffScreen";
	string lastLoopingAnim = string.Empty;
	/// <summary>
	/// Shared by all instances and rebuilt by InitializeArray from a scene search.
	/// </summary>
	static JudgeAnimationControl[] allJAC;
	public Animation judgeBody,
		judgeHead;
	public tk2dAnimatedSprite judgeHeadSpriteAnim;

	public int myIndex;

	public string invokeAnimationAfterReverse = string.Empty;

	public string prefix = "Judge1_";

	public AudioClip[] allClips;
	public LoopingAudioClip[] allLoopingClips;
	Dictionary<string,AudioClip> clipDict;
	Dictionary<string,LoopingAudioClip> clipDictLooping;

	public bool isDebugging;
	
	/// <summary>
	/// A limitToJudge of -1 selects every judge; any other value selects only judges whose myIndex
	/// equals it.
	/// </summary>
	public static void SetJudgeAnimations(string newAnim, int limitToJudge = -1)
    {
        if (allJAC != null)
	    {
		    // An empty array or a destroyed first entry forces a fresh search, as happens after
		    // the old scene's objects are gone; only entry 0 is checked.
		    if (allJAC.Length == 0)
		    {
			    allJAC = null;
		    }
		    else if (allJAC[0] == null)
		    {	
			    allJAC = null;
		    }
	    }
	
	    if (allJAC == null)
		    InitializeArray();
	
	    for (int i = 0; i < allJAC.Length; i++)
	    {
		    if (limitToJudge == -1 || limitToJudge == allJAC[i].myIndex)
			    allJAC[i].Set(newAnim);
	    }
    }
	
	public static void InitializeArray()
	{
		Object[] allJACObjects = Object.FindObjectsOfType(typeof(JudgeAnimationControl));
		allJAC = new JudgeAnimationControl[allJACObjects.Length];

		for (int i = 0; i < allJAC.Length; i++)
			allJAC[i] = allJACObjects[i] as JudgeAnimationControl;
	}

	/// <summary>
	/// If this instance is missing from the cached array, the array is rebuilt so that judges
	/// created after the first search are reached too.
	/// </summary>
	void Awake()
	{
		if (clipDict == null || clipDictLooping == null)
		{
			InitializeSoundArray();
		}

		if (allJAC == null)
			InitializeArray();
		
		for (int i = 0; i < allJAC.Length; i++)
		{
			if (allJAC[i] == this)
				return;
		}
	
		InitializeArray();
	}

	/// <summary>
	/// Clips are keyed by asset name, so names must be unique, because Dictionary.Add throws on a
	/// duplicate key.
	/// </summary>
	void InitializeSoundArray()
	{
		if (allClips != null)
		{
			clipDict = new Dictionary<string,AudioClip>(allClips.Length);
			foreach (AudioClip clip in allClips)
			{
				clipDict.Add(clip.name,clip);
			}
		}
		else
		{
			clipDict = new Dictionary<string,AudioClip>();
		}

		if (allLoopingClips != null)
		{
			clipDictLooping = new Dictionary<string,LoopingAudioClip>(allLoopingClips.Length);
			foreach (LoopingAudioClip clip in allLoopingClips)
			{
				clipDictLooping.Add(clip.name,clip);
			}
		}
		else
		{
			clipDictLooping = new Dictionary<string,LoopingAudioClip>();
		}
	}

	void Start () 
	{
		if (isDebugging)
			Debug.Log (name+".JAC.Start()");

		// When a follow-up name is queued, the opening OffScreen sequence is skipped.
		if (invokeAnimationAfterReverse == string.Empty)
		{
			StartCoroutine(SetAnimSequence("OffScreen"));
		}
	}
	
	public void Set(string newAnim)
	{
		// Inactive judges ignore Set entirely, sound included.
		if (gameObject.active)
		{
			if (isDebugging)
				Debug.Log (name+".Set("+newAnim+") at "+Time.time);

			if (newAnim == string.Empty)
				return;

			// Built from lastAnim before anything plays: with lastAnim "Idle", this is
			// "Idle_Reverse".
			string lastReverse = lastAnim+"_Reverse";

			if (clipDict == null || clipDictLooping == null)
			{
				InitializeSoundArray();
			}

			if (clipDict.ContainsKey(newAnim))
			{
				AudioSource.PlayClipAtPoint(clipDict[newAnim],transform.position);
			}
			// The looping sound of the previously set animation is ended before the new one
			// starts, so two loops do not overlap.
			if (clipDictLooping.ContainsKey(lastLoopingAnim))
			{
				clipDictLooping[lastLoopingAnim].End ();
			}
			if (clipDictLooping.ContainsKey(newAnim))
			{
				clipDictLooping[newAnim].Start ();
			}
			// Recorded even when newAnim has no looping clip, so the next Set ends nothing.
			lastLoopingAnim = newAnim;

			// Cancels a sequence still in progress, so an old target does not play after a
			// half-finished reverse.
			StopAllCoroutines();
			StartCoroutine(SetAnimSequence(lastReverse,newAnim));
		}
	}

	/// <summary>
	/// Names whose length is 0 are skipped without waiting: ("Idle_Reverse","Wave") with no reverse
	/// clip plays Wave at once.
	/// </summary>
	IEnumerator SetAnimSequence(params string[] newAnims)
	{
		if (isDebugging)
			Debug.Log ("SetAnimSequence() at "+Time.time);

		foreach (string thisAnim in newAnims)
		{
			if (isDebugging)
				Debug.Log ("foreach ("+thisAnim+" in newAnims at "+Time.time);

			float thisAnimLength = GetAnimLength(thisAnim);

			if (thisAnimLength > 0)
			{
				SetAnimRaw(thisAnim);
				yield return new WaitForSeconds(thisAnimLength);
			}
		}
	}
	
	/// <summary>
	/// The head is stopped and its rotation reset before playing, so a clip starts from an upright
	/// pose; body and sprite use the prefixed name, for example "Judge1_Wave".
	/// </summary>
	void SetAnimRaw(string newAnim)
	{
		lastAnim = newAnim;
		
		if (judgeHead.GetClip(newAnim) != null)
		{
			judgeHead.Stop();
			judgeHead.transform.rotation = Quaternion.identity;
			judgeHead.Play(newAnim);
			judgeHead[newAnim].blendMode = AnimationBlendMode.Blend;
		}

		newAnim = prefix+newAnim;
		
		if (judgeBody.GetClip(newAnim) != null)
			judgeBody.Play(newAnim);
		
		int headClip = judgeHeadSpriteAnim.GetClipIdByName(newAnim);
		if (headClip >= 0)
			judgeHeadSpriteAnim.Play(headClip);
	}
	
	/// <summary>
	/// Returns the longest of the three matching clips, or 0 when none exist; sprite length is
	/// frames/fps, so 12 frames at 24 fps gives 0.5 s.
	/// </summary>
	float GetAnimLength(string newAnim)
	{
		float clipLength = 0;

		if (isDebugging)
			Debug.Log ("GetAnimLength("+newAnim+") at "+Time.time);

		if (judgeHead.GetClip(newAnim) != null)
			clipLength = Mathf.Max(judgeHead[newAnim].length, clipLength);

		newAnim = prefix+newAnim;
		
		if (judgeBody.GetClip(newAnim) != null)
			clipLength = Mathf.Max(judgeBody[newAnim].length, clipLength);
		
		int headClip = judgeHeadSpriteAnim.GetClipIdByName(newAnim);
		if (headClip >= 0)
			clipLength = Mathf.Max((float)judgeHeadSpriteAnim.anim.clips[headClip].frames.Length/judgeHeadSpriteAnim.anim.clips[headClip].fps, clipLength);
		
		if (isDebugging)
			Debug.Log ("GetAnimLength is returning "+clipLength);

		return clipLength;
	}

	void FollowUpAnimation()
	{
		if (isDebugging)
			Debug.Log ("FollowUpAnimation(); invokeAfter = "+invokeAnimationAfterReverse+"; "+Time.time);

		// Plays the queued name once, then clears it.
		StartCoroutine(SetAnimSequence(invokeAnimationAfterReverse));
		invokeAnimationAfterReverse = string.Empty;
	}

	public static void GoOffscreen()
	{
		if (allJAC != null)
		{
			foreach (JudgeAnimationControl jac in allJAC)
			{
				// Each judge waits 0.5 s, then goes off screen only if the pause submenu is not
				// active.
				jac.Invoke("GoOffScreenIfSubmenuIsDisabled", 0.5f);
			}
		}
	}

	public void GoOffScreenIfSubmenuIsDisabled()
	{
		if (!InGameMenuController.main.pauseMenu.submenuActive)
			Set ("OffScreen");
	}
}

/// <summary>
/// Plays an optional start clip once, then switches to a looping clip; End stops it and plays an
/// optional end clip.
/// </summary>
[System.Serializable]
public class LoopingAudioClip
{
	public string name = "WantBiscuits";

	public AudioClip start, loop, end;

	bool isPlaying;
	AudioSource playingFromSource;
	/// <summary>
	/// Set by End and Abort so that a Loop call scheduled earlier does not restart the loop
	/// afterwards.
	/// </summary>
	bool clipDidEnd = false;

	public void Start(AudioSource src = null)
	{
		clipDidEnd = false;

		if (src != null)
			playingFromSource = src;

		// On the first Start without a source, a new GameObject with an AudioSource is created and
		// then reused by later calls.
		if (playingFromSource == null)
		{
			GameObject sourceObject = new GameObject("Generated AudioSource for looping: "+ (start != null ? name : "noname"));
			playingFromSource = sourceObject.AddComponent<AudioSource>();
			playingFromSource.minDistance = 5000f;
			playingFromSource.maxDistance = 10000f;
		}

		if (start != null)
		{
			if (playingFromSource.isPlaying)
				playingFromSource.Stop();

			playingFromSource.clip = start;
			playingFromSource.loop = false;
			playingFromSource.Play();
			// Loop is requested one frame before start finishes, so a 2.0 s start at 0.016 s per
			// frame schedules it at 1.984 s.
			Utilities.Invoke(new Utilities.PlainFunction(Loop), start.length - Time.deltaTime);
		}
		else
			Loop();
	}

	public void Loop()
	{
		if (loop != null && !clipDidEnd)
		{
			playingFromSource.Stop();
			playingFromSource.clip = loop;
			playingFromSource.loop = true;
			playingFromSource.Play ();
		}
	}

	public void Abort()
	{
		if (playingFromSource != null)
			playingFromSource.Stop();

		clipDidEnd = true;
	}

	public void End()
	{
		playingFromSource.Stop();
		clipDidEnd = true;

		if (end != null)
		{
			playingFromSource.clip = end;
			playingFromSource.loop = false;
			playingFromSource.Play();
		}
	}
}
