/*
 * Holds the settings for one competition jump: story actions for each stage, the wind range,
 * attempt and bribe values, and several score requirements, of which one is chosen through an
 * index shared by all platforms. StoryAction is one scripted story step whose Begin and End are
 * called as a pair around it.
 */
using UnityEngine;
using System;

#region CompetitionPlatform
[System.Serializable]
public class CompetitionPlatform
{
	#region actionsBeforeJump
	public StoryAction[] actionsBeforeJump;
	public StoryAction[] actionsAfterPassing;
	public StoryAction[] actionsAfterFailingByCollision;
	public StoryAction[] actionsAfterFailingByTrick;
	public StoryAction[] actionsAfterFailingByCannonballing;
	public StoryAction[] actionsIfNotInIdealTrajectory;
	public StoryAction[] actionsAfterFirstPause;
	public StoryAction[] actionsAfterSecondPause;
	public StoryAction[] actionsAfterThirdPause;
	public StoryAction[] actionsAfterSwipingAttempted;
	#endregion

	#region Custom Dialog Texts
	public string[] randomDialogStrings;
	public string[] mainMenuTextsIfFailedHere;
	#endregion

	#region 
	public bool requireIdealTrajectory;
	public float biscuitRewardMultiplier = 1;
 	
	public Vector3 idealTrajectory = Vector3.zero;
	
	public bool hidePreviousDiveTrajectory;
	
	public float pauseAfterSeconds1;
	public float pauseAfterSeconds2;
	public float timeToTriggerSecondPause;
	public bool markGoodAndBadAims;
	
	public int bribeCost = 100;
	public float bribeMultiplier = 1.2f;
	
	public int maxAttempts = 1;
	
	private StartPosition m_jumpFrom;
	public string m_jumpFromName;
	/// <summary>
	/// When the reference is empty, the getter falls back to the stored name: it looks the object
	/// up by name and caches its StartPosition. It returns null if no object has that name or the
	/// object lacks the component. Setting a non-null reference also records its name.
	/// </summary>
	public StartPosition jumpFrom {
		get {
			if(m_jumpFrom != null){
				m_jumpFromName = m_jumpFrom.gameObject.name;
				return m_jumpFrom;
			}
			if(m_jumpFromName != string.Empty)
			{
				GameObject jumpFromObject = GameObject.Find(m_jumpFromName);
				if(jumpFromObject)
				{
					m_jumpFrom = jumpFromObject.GetComponent<StartPosition>();
				}
			}
			return m_jumpFrom;
		}
		set{
			m_jumpFrom = value;
			if(value != null)
				m_jumpFromName = value.gameObject.name;
		}
	}
	public float minWind;
	public float maxWind;
	public ScoreRequirements[] allRequirements;
	/// <summary>
	/// Chooses one entry by the shared requirementsIndex modulo the array length; for example, a
	/// stored 4321 with three entries gives index 1. A null or empty array logs a warning and
	/// yields null.
	/// </summary>
	public ScoreRequirements requirements
	{
		get { 
			if(allRequirements == null)
			{
				Debug.LogWarning("Jump requirement array is null. Not sure how that happened.");
				return null;
			}
			if(allRequirements.Length == 0)
			{
				if(jumpFrom != null)
					Debug.LogWarning("There are no jump requirements set for this platform. ("+jumpFrom.gameObject.name+")");
				else
					Debug.LogWarning("There are no jump requirements set for this platform. In addition, no platform has been set, making it difficult to tell you which jump this error is coming from.");
				return null;
			}
			int index = requirementsIndex % allRequirements.Length;
			return allRequirements[index]; 
		}
	}

	static public int requirementsIndex
	{
		get{
			// When no value is stored yet, one is drawn and saved, so every read returns the same
			// index until RandomizeRequirementsIndex draws again.
			if(!PlayerPrefs.HasKey("PlatformRequirementsIndex"))
				RandomizeRequirementsIndex();
			return PlayerPrefs.GetInt("PlatformRequirementsIndex");
		}
	}
	
	/// <summary>
	/// Stores a new index from 0 to 9998, since the integer Range excludes its upper bound. The
	/// modulo in requirements then maps it onto any array length.
	/// </summary>
	static public void RandomizeRequirementsIndex()
	{
		PlayerPrefs.SetInt("PlatformRequirementsIndex", UnityEngine.Random.Range(0, 9999));
	}
	#endregion
}
#endregion

#region StoryAction
[System.Serializable]
public class StoryAction
{
	public bool advanceOnTap = true;
	public float autoAdvanceAfterTime = -1;
	[HideInInspector]
	public DialogData myDialogText;
	public SubmenuController[] bringForwardSubmenus;
	
	public bool fadeScreen;
	public bool advanceOnTapButton;
	
	public Transform slowTrackWithCamera;
	public float slowTrackWithCameraDuration;

	/// <summary>
	/// Locks diving until End unlocks it. The dialog coroutine is started on Dialog.main and not
	/// awaited here, so Begin returns at once.
	/// </summary>
	public void Begin()
	{
		ZombieControl.main.LockDiving();
		if(fadeScreen){ 
			SpotlightCircle.EnableFader(0.5f);
		}
		if(bringForwardSubmenus != null && bringForwardSubmenus.Length > 0)
		{
			for(int i = 0; i < bringForwardSubmenus.Length; i++)
			{
				if(bringForwardSubmenus[i])
					bringForwardSubmenus[i].submenuActive = true;
			}
		}
		if(myDialogText.text != string.Empty)
			Dialog.main.StartCoroutine(Dialog.main.Show(myDialogText));
		if(slowTrackWithCamera){
			CameraFollower.main.SlowTrack(slowTrackWithCamera, slowTrackWithCameraDuration);
		}
	}
	
	/// <summary>
	/// Reverses the submenus and fader from Begin, then unlocks diving; the camera tracking started
	/// in Begin is left to run.
	/// </summary>
	public void End()
	{
		if(bringForwardSubmenus != null && bringForwardSubmenus.Length > 0)
		{
			for(int i = 0; i < bringForwardSubmenus.Length; i++)
			{
				if(bringForwardSubmenus[i])
					bringForwardSubmenus[i].submenuActive = false;
			}
		}
		if(fadeScreen){
			SpotlightCircle.DisableFader();
		}
		ZombieControl.main.UnlockDiving();
	}
}
#endregion
