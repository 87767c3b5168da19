/*
 * Moves a menu between a shown and a hidden pose, by position offset and scale, with a timed
 * transition. Awake records the shown pose from the transform and derives the hidden one. The
 * submenuActive setter or SetMenuActive then starts SetActivationState, which waits, plays
 * effects, interpolates and hides the hierarchy when deactivating. The setter and coroutine share
 * isTransitioning, swapTransition and isSkippingNextTransition to reverse or skip a transition. A
 * primary container also indexes child text meshes, sprites and tickers by object name for the
 * SetBoard methods.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;

public class SubmenuController : MonoBehaviour
{
	public float deactivationScale = 1f;
	
	public bool deactivateGameobjectsOnDeactivation = true;
	
	public float transitionDuration = 1f;
	public bool startsActive = true;
	
	private bool m_active = true;

	public bool changeActivationStateRecursively = true;
	

	private Vector3 activePosition;
	private Vector3 inactivePosition;
	
	private Vector3 activeScale;
	private Vector3 inactiveScale;
	public Vector3 deactivationOffset = new Vector3(-1, 0, 0);
	
	public float delayBeforeTransitionToActive;
	public float delayBeforeTransitionToInactive;
	private bool isTransitioning;
	private bool swapTransition;
	public AudioClip soundTransitionToActive;
	public AudioClip soundTransitionToInactive;
	public ParticleSystem playParticleEffectOnActivation;
	public Vector3 particlePosition;
	public bool ignoreAudioListenerVolume = false;

	public bool alwaysStartTransitionsOver = false;
	private bool isSkippingNextTransition = false;
	public bool isBeingDebugged = false;
	/// <summary>
	/// Unscaled frame time from Update, used by transitions whenever timeScale is 0 so menus still
	/// animate while the game is paused.
	/// </summary>
	private float realDeltaTime = 0f;
	private float lastFrameTime = 0f;

	public bool isPrimaryContainer = false;
	public Dictionary<string, UIElementGeneric> allUIElements;

	public LerpType lerpType;
	
	private static int recursionCounter = 0;

	public Transform[] neverChangeActivationStateOnThese;

	public bool isAnimating
	{
		get {
			return isTransitioning;
		}
	}
	
	void Update()
	{
		realDeltaTime = Time.realtimeSinceStartup - lastFrameTime;
		lastFrameTime = Time.realtimeSinceStartup;
	}
			
	/// <summary>
	/// Names resolve through allUIElements, which only a primary container builds in Awake; Apply
	/// returns false when the named elements cannot take text, and both that case and an unknown
	/// name go to the field error log.
	/// </summary>
	public void SetBoardFieldText(string fieldName, string newText)
	{
		if(!isPrimaryContainer)
		{
			Debug.LogError(gameObject.name + " is not a primary container and cannot use SetBoardFieldText!");
			return;
		}
		
		UIElementGeneric uiElement;
		if(allUIElements!=null && allUIElements.TryGetValue(fieldName, out uiElement))
		{
			if(!uiElement.Apply(newText))
			{
				InGameMenuController.FieldErrorLog("UI Element " + fieldName + " is not the right kind!");
			}	
		}
		else
		{
			InGameMenuController.FieldErrorLog("UI Element not found in menu " + gameObject.name + ": " + fieldName);
		}
	}

	public void SetBoardFieldText(string fieldName, int newValue, bool instantlySetTickerValue = false)
	{
		if(!isPrimaryContainer)
		{
			Debug.LogError(gameObject.name + " is not a primary container and cannot use SetBoardFieldText!");
			return;
		}
		
		UIElementGeneric uiElement;
		if(allUIElements!=null &&  allUIElements.TryGetValue(fieldName, out uiElement))
		{
			if(!uiElement.Apply(newValue, instantlySetTickerValue))
			{
				InGameMenuController.FieldErrorLog("UI Element " + fieldName + " is not the right kind!");
			}	
		}
		else
		{
			InGameMenuController.FieldErrorLog("UI Element not found in menu " + gameObject.name + ": " + fieldName);
		}
	}
	
	public void SetBoardSpriteIndex(string fieldName, int newID)
	{
		if(!isPrimaryContainer)
		{
			Debug.LogError(gameObject.name + " is not a primary container and cannot use SetBoardSpriteIndex!");
			return;
		}
		
		UIElementGeneric uiElement;
		if(allUIElements!=null &&  allUIElements.TryGetValue(fieldName, out uiElement))
		{
			if(!uiElement.ApplySpriteID(newID))
			{
				InGameMenuController.FieldErrorLog("UI Element " + fieldName + " is not the right kind!");
			}	
		}
		else
		{
			InGameMenuController.FieldErrorLog("UI Element not found in menu " + gameObject.name + ": " + fieldName);
		}
	}
	
	public void SetBoardSpriteIndex(string fieldName, string newSpriteName)
	{
		if(!isPrimaryContainer)
		{
			Debug.LogError(gameObject.name + " is not a primary container and cannot use SetBoardSpriteIndex!");
			return;
		}
		
		UIElementGeneric uiElement;
		if(allUIElements!=null &&  allUIElements.TryGetValue(fieldName, out uiElement))
		{
			if(!uiElement.ApplySpriteID(newSpriteName))
			{
				InGameMenuController.FieldErrorLog("UI Element " + fieldName + " is not the right kind!");
			}	
		}
		else
		{
			InGameMenuController.FieldErrorLog("UI Element not found in menu " + gameObject.name + ": " + fieldName);
		}
	}
	
	public void SetBoardFieldActive(string fieldName, bool toBeActive)
	{
		if(!isPrimaryContainer)
		{
			Debug.LogError(gameObject.name + " is not a primary container and cannot use SetBoardSpriteIndex!");
			return;
		}

		UIElementGeneric uiElement;
		if(allUIElements!=null &&  allUIElements.TryGetValue(fieldName, out uiElement))
		{
			uiElement.SetActiveState(toBeActive);
		}
		else
		{
			InGameMenuController.FieldErrorLog("UI Element not found in menu " + gameObject.name + ": " + fieldName);
		}
	}

	void Awake()
	{
		// Captured before anything moves the object, so the starting local position becomes the
		// shown pose.
		activePosition = transform.localPosition;

		if (isPrimaryContainer)
		{
			// Passing true includes inactive children, so fields under hidden objects are indexed
			// too.
			tk2dTextMesh[] titleTexts = GetComponentsInChildren<tk2dTextMesh>(true);
			tk2dSprite[] titleSprites = GetComponentsInChildren<tk2dSprite>(true);
			TextFieldTicker[] titleTickers = GetComponentsInChildren<TextFieldTicker>(true);

			allUIElements = new Dictionary<string, UIElementGeneric>(titleTexts.Length + titleSprites.Length + titleTickers.Length);


			// Objects sharing a name merge into one UIElementGeneric through AddElement, so one
			// field name can drive several components; tickers are added first, then text meshes,
			// then sprites.
			foreach (TextFieldTicker titleTicker in titleTickers)
			{
				if (allUIElements.ContainsKey(titleTicker.gameObject.name))
				{
					allUIElements[titleTicker.gameObject.name].AddElement(titleTicker);
				}
				else
				{
					allUIElements.Add(titleTicker.gameObject.name, new UIElementGeneric(titleTicker));
				}
			}

			foreach (tk2dTextMesh title in titleTexts)
			{
				if (allUIElements.ContainsKey(title.gameObject.name))
				{
					allUIElements[title.gameObject.name].AddElement(title);
				}
				else
				{
					allUIElements.Add(title.gameObject.name, new UIElementGeneric(title));
				}
			}
			foreach (tk2dSprite title in titleSprites)
			{
				if (allUIElements.ContainsKey(title.gameObject.name))
				{
					allUIElements[title.gameObject.name].AddElement(title);
				}
				else
				{
					allUIElements.Add(title.gameObject.name, new UIElementGeneric(title));
				}
			}
		}
		
		// A shown position (2, 0, 0) with the default offset (-1, 0, 0) hides at (1, 0, 0); a
		// deactivationScale of 0.5 halves the scale, and 1 keeps it.
		inactivePosition = activePosition + deactivationOffset;
		
		activeScale = transform.localScale;
		inactiveScale = deactivationScale * transform.localScale;
		
		// Starting inactive snaps the position straight to the hidden pose without a transition;
		// scale is left as it is.
		if(!startsActive)
		{
			if(deactivateGameobjectsOnDeactivation)
			{
				SetActiveRecursivelyAvoidingOtherSubmenus(transform, false);
			}
			
			m_active = false;
			transform.localPosition = inactivePosition;
		}
		
		if(!audio)
		{
			// A source is added only when a clip needs one; the huge minDistance keeps the 3D
			// volume from falling off with distance.
			if(soundTransitionToActive || soundTransitionToInactive)
				this.gameObject.AddComponent<AudioSource>().minDistance = 99999f;
		}
		
		if(ignoreAudioListenerVolume)
			audio.ignoreListenerVolume = true;
	}
	
	/// <summary>
	/// Forces a state without animation: the skip flag makes the coroutine jump straight to the
	/// end, and m_active is set first because the final snap reads it.
	/// </summary>
	public void SetMenuActive(bool toBeActive)
	{
		StopAllCoroutines();
		isSkippingNextTransition = true;
		m_active = toBeActive;
		StartCoroutine(SetActivationState(toBeActive));
	}
	
	public bool submenuActive
	{
		get
		{
			return m_active;
		}
		set
		{
			// Only a real change does anything; an inactive object is re-enabled first because
			// coroutines cannot be started on an inactive GameObject.
			if(m_active != value)
			{
				if(gameObject && !gameObject.active)
				{
					SetActiveRecursivelyAvoidingOtherSubmenus(transform, true);
				}
				
				m_active = value;
				if(isBeingDebugged)
				{
					Debug.Log ("Changing active state from " + gameObject.active + " to " + m_active + " on " + gameObject.name + " at " + Time.time);
				}
				// Three paths: restart from scratch, reverse the running transition by flagging
				// swapTransition, or start a new one.
				if(alwaysStartTransitionsOver)
				{
					StopAllCoroutines();
					StartCoroutine(SetActivationState(value));
				}
				else if(isTransitioning)
				{
					swapTransition = true;
					m_active = value;
				}
				else
				{
					gameObject.active = true;
					StartCoroutine(SetActivationState(value));
				}
			}
			else
			{
				if(isBeingDebugged)
				{
					Debug.Log("Active state not being changed, it is still " + m_active);
				}
			}
			
			// StartCoroutine runs the coroutine up to its first yield before returning, so it has
			// already read the skip flag; clearing it here limits SkipNextTransition to this
			// single set.
			isSkippingNextTransition = false;
		}
	}
	
	private IEnumerator SetActivationState(bool toBeActive)
	{
		isTransitioning = true;
		if(!isSkippingNextTransition)
		{
			float scaledDeltaTime = Time.deltaTime;
			if(Time.timeScale <= 0)
			{
				scaledDeltaTime = realDeltaTime;
			}

			// Delay phase; a swap request ends it early so the reversal starts animating at once.
			for(float t = 0; t < (toBeActive ? delayBeforeTransitionToActive : delayBeforeTransitionToInactive); )
			{
				if(swapTransition)
				{
					break;
				}
				
				yield return 0;
				
				scaledDeltaTime = Time.deltaTime;
				if(Time.timeScale <= 0)
				{
					scaledDeltaTime = realDeltaTime;
				}
				t += scaledDeltaTime;
			}
			
			if(toBeActive && soundTransitionToActive)
				audio.PlayOneShot(soundTransitionToActive);
			if(!toBeActive && soundTransitionToInactive)
				audio.PlayOneShot(soundTransitionToInactive);
			if(toBeActive && playParticleEffectOnActivation)
			{
				// The clone uses particlePosition as a world position and is destroyed after 1.2
				// seconds.
				ParticleSystem clone = Instantiate(playParticleEffectOnActivation, particlePosition, transform.localRotation) as ParticleSystem;

				clone.Play();
				Destroy(clone.gameObject, 1.2f);
			}

			for(float t = 0; t < transitionDuration; )
			{
				// Reversal mirrors the elapsed time so motion continues from about the same point:
				// 0.3 s into a 1 s activation becomes 0.7 s into deactivation, and the direction
				// is reread from m_active.
				if(swapTransition)
				{
					t = transitionDuration - t;
					toBeActive = m_active;
					swapTransition = false;
				}
				
				if(toBeActive)
				{
					transform.localPosition = Utilities.LerpWithType(lerpType, inactivePosition, activePosition, t / transitionDuration);
					transform.localScale = Utilities.LerpWithType(lerpType, inactiveScale, activeScale, t / transitionDuration);
					
				}
				else
				{
					transform.localPosition = Utilities.LerpWithType(lerpType, activePosition, inactivePosition, t / transitionDuration);
					transform.localScale = Utilities.LerpWithType(lerpType, activeScale, inactiveScale, t / transitionDuration);
				}
				if(isBeingDebugged)
				{
					Debug.Log("pos = " + transform.localPosition);
				}
				yield return 0;
				
				scaledDeltaTime = Time.deltaTime;
				if(Time.timeScale <= 0)
				{
					scaledDeltaTime = realDeltaTime;
				}
				t += scaledDeltaTime;
			}
		}
		
		isSkippingNextTransition = false;

		// Only deactivation hides the hierarchy; activation relies on the setter having enabled
		// it.
		if(deactivateGameobjectsOnDeactivation && !toBeActive)
		{
			SetActiveRecursivelyAvoidingOtherSubmenus(transform, toBeActive);
		}
		
		// Snaps to the exact end pose, since the loop stops at its last interpolated step below t
		// = 1.
		transform.localPosition = m_active ? activePosition : inactivePosition;

		m_active = toBeActive;
		isTransitioning = false;
	}
	
	void OnDrawGizmosSelected()
	{
		Gizmos.DrawLine(transform.position, transform.position + deactivationOffset);
	}
	
	public void SkipNextTransition()
	{
		isSkippingNextTransition = true;
	}
	
	/// <summary>
	/// Resets the shared static counter after each walk so the next walk starts from zero.
	/// </summary>
	void SetActiveRecursivelyAvoidingOtherSubmenus(Transform parent, bool toBeActive)
	{
		SARAOSHelper(parent, toBeActive);
		SubmenuController.recursionCounter = 0;
	}
	
	/// <summary>
	/// Depth-first walk: subtrees with their own SubmenuController or listed in
	/// neverChangeActivationStateOnThese are left alone, and each child is set before its parent.
	/// With changeActivationStateRecursively off, only this object's own flag changes.
	/// </summary>
	void SARAOSHelper(Transform parent, bool toBeActive)
	{
		recursionCounter++;
		// Caps a single walk at 999 calls; calls past the cap return without changing anything.
		if(recursionCounter > 999)
		{
			Debug.Log ("Too many recurses!");
			return;
		}
		if (changeActivationStateRecursively)
		{
			foreach (Transform child in parent)
			{
				bool keepsState = false;
				foreach (Transform t in neverChangeActivationStateOnThese)
				{
					if (t == child)
					{
						keepsState = true;
						break;
					}
				}

				if (child.GetComponent<SubmenuController>() == null && child != parent && !keepsState)
				{
					SARAOSHelper(child, toBeActive);
				}
			}
		}
		parent.gameObject.active = toBeActive;
	}
}
