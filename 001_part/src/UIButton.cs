/*
 * Turns a collider into a button. A press registers when a tap starts over it, as seen by a
 * raycast from useCamera. It fires on release by sending messageToSend with parameter to
 * messageListener and running Push for the animation and sound. Pending presses can be cancelled
 * for one button or for the whole scene before release.
 */
using UnityEngine;

public class UIButton : MonoBehaviour 
{
	public	Camera	useCamera;
	
	public	MonoBehaviour	messageListener;
	public	string	messageToSend;
	public	string	parameter;

	public	float	bounceAnimationDuration	=	.2f;
	public	LerpType	bounceLerpTypeOut;
	public	LerpType	bounceLerpTypeBack	=	LerpType.Berp;
	
	private	float	animationScaleFactor	=	.8f;
	private	float	bounceScaleFactor	=	1.2f;
	public	float	pushScaleFactor	=	.8f;
	
	private	bool	wasTappingPreviously;
	private	bool	triggerAfterTapping;

	private	Vector3	originalScale;
	private	float	bounceAnimationStarted;

	public	AudioClip	pushSoundEffect;
	
	private float lastTapTime;

	private void Start()
	{
		if(!useCamera)
		{
			useCamera	=	Camera.main;
		}
		
		if(!useCamera.enabled)
		{
			Debug.LogWarning("The button "+gameObject.name+" is using a deactivated camera for its raycasting. Is this the right camera?");
		}
		
		originalScale	=	transform.localScale;
		
		if(!audio&&pushSoundEffect)
		{
			AudioSource	gameSoundPlayer		=	gameObject.AddComponent<AudioSource>();
			// A huge minimum distance keeps the push sound at full volume wherever the listener
			// is.
			gameSoundPlayer.minDistance			=	99999;
		}
	}
	
	private void Update()
	{
		if(Utilities.IsTappingOrClicking())
		{
			// Only the first frame of a tap raycasts, so sliding onto the button does not press
			// it, while releasing anywhere still fires a press that started on it.
			if(!wasTappingPreviously)
			{
				wasTappingPreviously	=	true;
				
				RaycastHit	hit;
				if(Physics.Raycast(useCamera.ScreenPointToRay(Utilities.GetTapOrMousePosition()), out hit, 9999))
				{
					if(hit.collider==collider)
					{
						triggerAfterTapping	=	true;
					}
				}
			}	
		}
		
		else 
		{
			if(triggerAfterTapping)
			{
				if(messageListener)
				{
					messageListener.SendMessage(messageToSend, parameter, SendMessageOptions.RequireReceiver);				
				}

				Push();
				triggerAfterTapping		=	false;
			}
			
			wasTappingPreviously	=	false;
		}
	}

	public void Bounce()
	{
		animationScaleFactor		=	bounceScaleFactor;
		bounceAnimationStarted		=	Time.time;

		transform.parent.SendMessage("SetMenuActive", true, SendMessageOptions.DontRequireReceiver);
	}
	
	public void Push()
	{
		if(animation)
		{
			animation.Play();
		}
		
		else
		{
			animationScaleFactor		=	pushScaleFactor;
			bounceAnimationStarted		=	Time.time;
		}
		
		// MuteSetting defaults to 1 when unset, and only 1 lets the sound play.
		if(pushSoundEffect&&PlayerPrefs.GetInt("MuteSetting", 1)==1)
		{
			audio.PlayOneShot(pushSoundEffect);
		}
	}

	public static void CancelAllButtonPresses()
	{
		// Clearing each pending trigger means the current release fires no button anywhere in the
		// scene.
		Object[]	buttons	=	Object.FindSceneObjectsOfType(typeof(UIButton));
		
		for(int i=0; i<buttons.Length; i++)
		{
			(buttons[i] as UIButton).CancelButtonPress();
		}
	}
	
	public void CancelButtonPress()
	{
		triggerAfterTapping	=	false;
	}
	
	public bool IsButtonBeingHeld()
	{
		return triggerAfterTapping;
	}
}
