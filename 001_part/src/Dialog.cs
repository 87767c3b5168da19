/*
 * Shows a speech bubble over a speaker and runs it through growing in, waiting for dismissal and
 * shrinking out. DialogData holds one message: its text, its speaker, an optional fixed bubble
 * position, its text scale, the input or timeout that ends it, and a callback for dismissal. Show
 * stores the data as the active dialog and waits until it is dismissed, while LateUpdate tracks
 * the speaker on screen, grows the bubble and dismisses it on click, release or timeout. A
 * dismissed dialog moves to transitioningData and shrinks until its time reaches zero. A static
 * string pool supplies one-off random key-press lines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[Serializable]
public class DialogData
{
	public string text;
	[HideInInspector]
	public float timeWeDie;
	public DialogExitType exitType = DialogExitType.KeyPress;
	
	public delegate void PostDialogCallback();
	public PostDialogCallback callback;	
	
	public Transform m_speaker;
	public Transform forceDialogPosition;
	
	public float textScale = 1f;
	public bool moveCameraToSpeaker = true;
	public float moveCameraToSpeakerTime = 1f;
	public bool exiting = false;
	
	public DialogData( string myText )
	{
		text = myText;
	}
	
	public bool exitOnKeyPress
	{
		get
		{
			return exitType == DialogExitType.KeyPress;
		}
	}
	
	public bool exitOnKeyRelease
	{
		get
		{
			return exitType == DialogExitType.KeyRelease;
		}
	}
	
	public bool exitOnTime
	{
		get
		{
			return exitType == DialogExitType.Timed;
		}
	}
	
	public static DialogData TimedDialog( string myText, float timeToLive, Transform speaker, PostDialogCallback cb, float scale = 1f )
	{
		// The deadline counts from creation rather than from first display; for example, created
		// at time 10 with timeToLive 3, it ends once Time.time passes 13.
		return new DialogData( myText ) { timeWeDie = Time.time + timeToLive, exitType = DialogExitType.Timed, callback = cb, m_speaker = speaker, textScale = scale };
	}
	
	public static DialogData KeyPressDialog( string myText, Transform speaker, PostDialogCallback cb, float scale = 1f )
	{
		return new DialogData( myText ) { exitType = DialogExitType.KeyPress, callback = cb, m_speaker = speaker, textScale = scale };
	}
	
	/// <summary>
	/// Lets a bare string stand for a dialog: it gets the KeyPress default with no speaker and no
	/// callback, so the bubble follows the zombie head.
	/// </summary>
	public static implicit operator DialogData( string s )
	{
		return new DialogData( s );
	}
}

/// <summary>
/// Only one dialog is active at a time; a later Show replaces the active one without running its
/// callback.
/// </summary>
public class Dialog : MonoBehaviour 
{
	// HOW TO USE
	/*
		PUT A DIALOG PREFAB IN THE RIGHT SCENE.
		CALL DIALOG.SHOW (OPTIONALLY WAITING FOR THE RESULTS
		ACROSS MULTIPLE FRAMES.
		SHOW IS A CO-ROUTINE; YOU PROBABLY DON'T WANT TO PUT
		IT IN UPDATE.
	*/
	
	
	public static Dialog main;
	
	/// <summary>
	/// Only the instance marked main becomes Dialog.main, which the static pool helpers use.
	/// </summary>
	public bool isMainDialog = true;
	public UnityEngine.GameObject backgrounds;
	public UnityEngine.GameObject pressAnyKeyIndicator;
	public UnityEngine.GameObject spawnOnDismissal;	
	public GameObject[] thoughtBubbleBits;
	public tk2dTextMesh textMesh;
	public TextFieldTyper textTyper;
	public float transitionDuration = .4f;
	public float microDurationNormalized = .1f;
	public float forceZ = 20f;
	
	public float miniBubbleStartLerp = .3f;
	public float miniBubbleEndLerp = .9f;

	/// <summary>
	/// The part of the screen the bubble must stay inside, as fractions from 0 to 1; it is not
	/// applied when the dialog has a forced position.
	/// </summary>
	public Rect normalizedContainmentOnScreen = new Rect( 0f, 0f, 1f, 1f );
	
	private DialogData activeData;
	private float defaultTextScale;
	private bool previouslyTouching;
	
	private DialogData transitioningData;
	/// <summary>
	/// Show progress in real seconds: it rises to 1 plus microDurationNormalized while a dialog is
	/// active and falls back to 0 after dismissal.
	/// </summary>
	private float currentTransitionTime;
	private float lastFrameTime;
	
	public Camera guiCamera;
	
	public Vector3 bubbleReturnPosition;
	
	public LayerMask useGuiCameraForLayers;
	
	public bool isDebugging;
	
	private bool textAnimPlayed;
	
	
	void Awake()
	{
		if ( isMainDialog )
		{
			main = this;
		}
		

		// The bubble's resting local offset, which LateUpdate eases back toward every frame.
		bubbleReturnPosition = backgrounds.transform.localPosition;

		// Kept so that DialogData.textScale multiplies the base text size instead of replacing it.
		defaultTextScale = textMesh.transform.localScale.x;
	}
	
	void LateUpdate()
	{		
		float realDeltaTime = Time.realtimeSinceStartup - lastFrameTime;
		lastFrameTime = Time.realtimeSinceStartup;
		//Update Position
		transform.rotation = Quaternion.identity;
		if ( activeData != null )
		{
			Vector3 mapPos = Vector3.zero;
			Transform head = null;
			// A dialog without its own speaker follows ZombieControl.main.head.
			if ( activeData.m_speaker )
			{
				head = activeData.m_speaker;
			}
			else
			{
				head = ZombieControl.main.head;	
			}
			
			mapPos = Camera.main.WorldToScreenPoint( head.position );
			// Speakers on layers in useGuiCameraForLayers are rendered by the GUI camera, so their
			// screen point comes from that camera instead.
			if ( Utilities.IsInLayerMask( head.gameObject.layer, this.useGuiCameraForLayers ) )
			{
				mapPos = guiCamera.WorldToScreenPoint( head.position );
			}
			// Clamping keeps the root at a screen edge when the speaker is off screen; z 20 is the
			// depth in front of the GUI camera where the root is placed.
			mapPos = new Vector3(Mathf.Clamp( mapPos.x, 0f, Screen.width ), Mathf.Clamp( mapPos.y, 0f, Screen.height ), 20f);
			transform.position = guiCamera.ScreenToWorldPoint( mapPos );

			if ( activeData.forceDialogPosition )
			{
				backgrounds.transform.position = activeData.forceDialogPosition.position;	
			}
			
			
			// Moves 5 percent of the remaining distance per frame, so a bubble 1 unit from rest is
			// 0.95 away after one frame; the speed depends on frame rate.
			backgrounds.transform.localPosition = Vector3.Lerp( backgrounds.transform.localPosition, this.bubbleReturnPosition, .05f );
			
			// Keep background in screen bounds
			Vector3 mapReturn = guiCamera.WorldToScreenPoint( backgrounds.transform.position );
			// Fixed pixel margins, divided by the camera multiplier, keep the bubble's centre that
			// far inside the edges of the containment rect.
			float extents = (279f) / ModifyCameraForIPad.main.calculatedPPMultiplier;
			float height = 94f / ModifyCameraForIPad.main.calculatedPPMultiplier;
		
			if ( ! activeData.forceDialogPosition )
			{
				mapReturn = new Vector3( mapReturn.x, mapReturn.y, forceZ );
				// Example: on a screen 1024 wide, with the full containment rect and multiplier 1,
				// x is held between 279 and 745.
				if ( mapReturn.x < extents + Screen.width * this.normalizedContainmentOnScreen.xMin )
				{
					mapReturn = new Vector3( extents + Screen.width * this.normalizedContainmentOnScreen.xMin, mapReturn.y, mapReturn.z );	
				}
				if ( mapReturn.x > Screen.width * this.normalizedContainmentOnScreen.xMax - extents )
				{
					mapReturn = new Vector3( Screen.width * this.normalizedContainmentOnScreen.xMax - extents, mapReturn.y, mapReturn.z );
				}
				if ( mapReturn.y < height + Screen.height * this.normalizedContainmentOnScreen.yMin )
				{
					mapReturn = new Vector3( mapReturn.x, height + Screen.height * this.normalizedContainmentOnScreen.yMin, mapReturn.z );
				}
				if ( mapReturn.y > Screen.height * this.normalizedContainmentOnScreen.yMax - height )
				{
					mapReturn = new Vector3( mapReturn.x, Screen.height * this.normalizedContainmentOnScreen.yMax - height, mapReturn.z );	
				}
				backgrounds.transform.position = guiCamera.ScreenToWorldPoint( mapReturn );
			}
			
			// Real time keeps the show animation at real speed when the game is slowed or paused.
			currentTransitionTime = Utilities.MoveTowards( currentTransitionTime, 1f + microDurationNormalized, realDeltaTime );
			
			if ( !new Rect( 0f, 0f, Screen.width, Screen.height ).Contains( mapPos ) )
			{
				currentTransitionTime = 0f;
			}
			
			SetVisibility( currentTransitionTime );
			
			
			transform.localScale = Vector3.one;
			
			// For key-press dialogs the indicator is turned on here, after SetVisibility, so it
			// shows even before the bubble is full size.
			if ( pressAnyKeyIndicator &&
				activeData.exitOnKeyPress )
			{
				pressAnyKeyIndicator.active = true;
			}
		
			// Key-press and key-release dialogs close when the left mouse button goes down or up,
			// and timed ones close once scaled time passes timeWeDie.
			if ( activeData.exitOnKeyPress )
			{
				if ( Input.GetMouseButtonDown( 0 ) )
				{
					DismissActiveDialog();
				}
			}
			else if ( activeData.exitOnTime )
			{
				if ( Time.time > activeData.timeWeDie )
				{
					DismissActiveDialog();
				}	
			}
			else if ( activeData.exitOnKeyRelease )
			{
				if ( Input.GetMouseButtonUp( 0 ) )
				{
					DismissActiveDialog();	
				}
			}
		}
		else if ( transitioningData != null )
		{
			// While shrinking, the root keeps following the speaker.
			if ( transitioningData.m_speaker )
			{
				//Update Position anyways
				Vector3 mapPos = Camera.main.WorldToScreenPoint( transitioningData.m_speaker.position );
				if ( !new Rect( 0f, 0f, Screen.width, Screen.height ).Contains( mapPos ) )
				{
					mapPos = guiCamera.WorldToScreenPoint( transitioningData.m_speaker.position );
					// A speaker that is off screen for both cameras shrinks at double speed,
					// because the step below also runs, and below 0.6 the bubble snaps back to its
					// resting offset.
					if ( !new Rect( 0f, 0f, Screen.width, Screen.height ).Contains( mapPos ) )
					{
						currentTransitionTime = Utilities.MoveTowards( currentTransitionTime, 0f, realDeltaTime );
						if ( currentTransitionTime < .6f )
						{
							backgrounds.transform.localPosition = bubbleReturnPosition;
						}
					}
				}
				mapPos = new Vector3(Mathf.Clamp( mapPos.x, 0f, Screen.width ), Mathf.Clamp( mapPos.y, 0f, Screen.height ), mapPos.z);
				transform.position = guiCamera.ScreenToWorldPoint( mapPos );
			}
			
			if ( currentTransitionTime > 0f )
			{
				currentTransitionTime = Utilities.MoveTowards( currentTransitionTime, 0f, realDeltaTime );
				SetVisibility( currentTransitionTime );
			}
			else
			{
				transitioningData = null;
			}
		}
		
		// If we're done reset
		if ( activeData == null && transitioningData == null )
		{
			// With no dialog left, SetVisibility at zero hides the bubble, the indicator and every
			// tail bit.
			textAnimPlayed = false;
			SetVisibility( 0f );
		}
		
		
		previouslyTouching = Utilities.IsTappingOrClicking();
	}

	
	/// <summary>
	/// The bubble appears once the time reaches 1 minus microDurationNormalized and grows from 0 to
	/// full size over that last stretch; with 0.1 it is half size at 0.95. The indicator shows from
	/// 1 onward.
	/// </summary>
	public void SetVisibility( float animationTimeNormalized )
	{
		if ( backgrounds )
		{
			backgrounds.active = ( animationTimeNormalized + microDurationNormalized >= 1.0f );
			backgrounds.transform.localScale = Vector3.one * Mathf.Clamp01((( animationTimeNormalized + microDurationNormalized ) - 1f) / microDurationNormalized);
		}
		
		if ( textMesh && activeData != null )
		{
			// The text is reassigned only when it differs and only while a dialog is active, so a
			// shrinking bubble keeps its last text.
			if (textMesh.text != activeData.text) { textMesh.text = activeData.text; }
			textMesh.transform.localScale = Vector3.one * ( activeData.textScale * defaultTextScale );
		}
		
		if ( pressAnyKeyIndicator )
		{
			pressAnyKeyIndicator.active = ( animationTimeNormalized >= 1f );
		}
		
		if ( thoughtBubbleBits != null )
		{
			// Tail curve in the bubble's local space: from the root point, through half the bubble
			// offset lowered by 0.5, to the bubble itself.
			Vector3[] bezierPositions = new Vector3[] { new Vector3( 0f, 0f, backgrounds.transform.localPosition.z ), backgrounds.transform.localPosition * .5f + new Vector3( 0f, -.5f, backgrounds.transform.localPosition.z ), backgrounds.transform.localPosition };
		
			for ( int i = 0; i < thoughtBubbleBits.Length; ++i )
			{
				// Bit i sits at (i + 0.5) / n on the timeline, e.g. 0.125, 0.375, 0.625 and 0.875
				// for four bits, so the bits appear in order as the time rises.
				float start = ( i + .5f ) / thoughtBubbleBits.Length;
				// Spreads the bits between miniBubbleStartLerp and miniBubbleEndLerp along the curve.
				float lerpTime = Mathf.Lerp( miniBubbleStartLerp, miniBubbleEndLerp, start );
				
				// Each bit turns on one micro duration before its start and grows to full size
				// over one micro duration after it; a time of 0 hides all bits.
				thoughtBubbleBits[ i ].active = ( animationTimeNormalized > start - microDurationNormalized ) && animationTimeNormalized > 0;
				thoughtBubbleBits[ i ].transform.localPosition = Utilities.Bezier( bezierPositions, lerpTime );
				thoughtBubbleBits[i].transform.localScale = Vector3.one * Mathf.Clamp01((animationTimeNormalized - start) / microDurationNormalized);
			}	
		}
	}
	
	public IEnumerator CrashDialog()
	{
		string myDialog = Utilities.ChooseRandom( new string[] { "Ouch!", "That hurt!", "I don't think\nthat goes there.", "I don't bend that way.", "Just a little\noff the mark", "I've gotta stay\nin the pool", "Oh??? I should go\nIN the pool...", "Talk about a\ncrash and burn.", "Ugh...I feel dead...", "So close and yet so far.", "Well that was painful.", "Oh, my aching head!", "Let's try that again...\nwith less pain." } );
		
		// When the zombie broke anything, a line from the second set replaces the first pick.
		if ( ZombieControl.main.smashedObjectsCount > 0 )
		{
			myDialog = Utilities.ChooseRandom( new string[] { "Hubo SMASH!", "This is why we\ncan't have nice things.", "Oh no! The China!", "Ouch! My spleen!", "I may be dead,\nbut I'm also fragile!", "I'm diving\nin a mine field!", "So. Much. Pain.", "Ouchie...", "I'm gonna break something.", "It's a war zone!", "Must. Not. Hurt. Body." } );
		}
		
		// Dismissing the crash line calls InGameMenuController.main.PlayButton, and this coroutine
		// ends only after that dismissal.
		yield return StartCoroutine( Show( DialogData.KeyPressDialog( myDialog, ZombieControl.main.head, new DialogData.PostDialogCallback( InGameMenuController.main.PlayButton ), 1f ) ) );
	}
	
	public IEnumerator WaitForDialogToFinish()
	{
		// Polls once per frame and ends on any dismissal that clears activeData, including the
		// dismissal of a dialog set by a later Show.
		while ( activeData != null )
		{
			yield return 0;
		}	
	}
		
	public IEnumerator Show( DialogData data )
	{
		// Replaces any active dialog without running its callback; a null argument simply clears
		// it.
		activeData = data;	
		
		yield return StartCoroutine( WaitForDialogToFinish() );
	}
	
	public static IEnumerator ShowRandomDialogFromPool()
	{
		// With an empty or missing pool the data is null, so this clears the active dialog and
		// returns at once.
		yield return main.StartCoroutine( Dialog.main.Show( Dialog.GetKeyPressDialogFromPool() ) );
	}
	
	public void DismissActiveDialog()
	{
		if ( activeData == null )
		{
			return;
		}
		
		// The callback runs while activeData still refers to the dialog being dismissed.
		if ( activeData.callback != null )
		{
			activeData.callback();
		}
		// Handing the data to transitioningData starts the shrink in LateUpdate.
		transitioningData = activeData;
		activeData = null;
		
		if ( spawnOnDismissal )
		{
			GameObject clone = (GameObject)Instantiate( spawnOnDismissal, backgrounds.transform.position + Vector3.up, Quaternion.identity );
			// The spawned object appears one unit above the bubble and is destroyed after 2
			// seconds.
			Destroy ( clone, 2f );
		}
	}
	
	/// <summary>
	/// Shared by all Dialog instances; null until the first add and again after each draw.
	/// </summary>
	private static List< string > dialogPool;
	
	public static void AddStringsToDialogPool( params string[] newText )
	{
		if ( Dialog.dialogPool == null )
		{
			Dialog.dialogPool = new List<string>();
		}
		// Duplicates are kept, so a line added twice is twice as likely to be drawn.
		for ( int i = 0; i < newText.Length; ++i )
		{
			Dialog.dialogPool.Add( newText[ i ] );	
		}
	}
	
	/// <summary>
	/// Needs at least one entry; Random.Range with ints excludes the upper bound, so any index from
	/// 0 to Count - 1 can come up, and the whole pool is discarded after one draw.
	/// </summary>
	public static string GetStringFromPoolAndFlush()
	{
		string result = Dialog.dialogPool[ UnityEngine.Random.Range ( 0, Dialog.dialogPool.Count ) ];
		Dialog.dialogPool = null;
		
		return result;
	}
	
	public static DialogData GetKeyPressDialogFromPool()
	{
		if ( Dialog.dialogPool != null && Dialog.dialogPool.Count > 0 )
		{
			// Dismissing a pool line calls ZombieControl.main.DialogOver.
			return DialogData.KeyPressDialog( Dialog.GetStringFromPoolAndFlush(), ZombieControl.main.head, new DialogData.PostDialogCallback( ZombieControl.main.DialogOver ), 1f );	
		}
		
		return null;
	}
}
