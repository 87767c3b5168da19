/*
 * Tracks a body part held on by a joint. Once the joint is gone, whether through RemoveHead, the
 * "l" key, or the physics engine breaking it, Update unparents the object; once the zombie
 * captured at Start is destroyed, it destroys its parent and itself. ChangeLayers moves the whole
 * hierarchy to a new layer and removes its oily sprite swappers.
 */
using UnityEngine;

public class StumpGraphics : MonoBehaviour 
{
	public Joint watchJoint;

	public GameObject[] activateObjectsOnBreak;
	public AudioClip playSoundOnBreak;
	public tk2dSprite spriteControlled;
	public int changeSpriteIDOnBreakTo=-1;

	public bool separateOnKeyPress=true;
	public bool changeLayerOfChildWhenBroken = true;
	public bool hasBeenBroken = false;
	
	private GameObject myZombie;
	private void Reset()
	{
		spriteControlled = GetComponent<tk2dSprite>();
	}

	static int recursionCounter = 0;//YUCK. STATIC.
	public void ChangeLayers(int newLayer)
	{
		gameObject.layer = newLayer;
		// The counter is static and shared by all instances, so it is reset to give each call its
		// own budget of 999 visits.
		recursionCounter = 0;
		CLHelper(transform, newLayer);
		//Remove sprite-oily stuff
		SpriteSwapToBecomeOily[] spriteSwappers = GetComponentsInChildren<SpriteSwapToBecomeOily>();
		if(spriteSwappers!=null && spriteSwappers.Length>0)
		{
			foreach(SpriteSwapToBecomeOily sstbo in spriteSwappers)
			{
				Destroy(sstbo);
			}
		}
	}
	private void CLHelper(Transform parent, int newLayer)
	{
		recursionCounter++;
		if(recursionCounter > 999)
		{
			Debug.Log("Too many recurses!");
			return;
		}
		foreach(Transform child in parent)
		{
			if(child != parent)//prevent infinite recursion
				CLHelper(child, newLayer);
		}
		// Children are set before their parent, so the root is assigned twice.
		parent.gameObject.layer = newLayer;

	}

	public void RemoveHead()
	{
		AchievementManager.LogAchievement(Achievement.UseYourHead);
		// The count persists in PlayerPrefs; every removal from the 100th on logs HeadBanger.
		int numTimesHeadRemoved = PlayerPrefs.GetInt("numTimesHeadRemoved", 0);
		numTimesHeadRemoved++;
		if(numTimesHeadRemoved >= 100)
			AchievementManager.LogAchievement(Achievement.HeadBanger);
		PlayerPrefs.SetInt("numTimesHeadRemoved", numTimesHeadRemoved);
		// Destroying the hinge script first makes any later pose call on it return early.
		Destroy(GetComponent<AdjustRagdollHinge>());
		Destroy(watchJoint);
	}
	
	void Start ()
	{
		myZombie = ZombieControl.main.gameObject;
	}

	void Update()
	{
		if(separateOnKeyPress)
		{
			if(Input.GetKeyDown("l"))
			{
				Destroy(GetComponent<AdjustRagdollHinge>());
				Destroy(watchJoint);
			}
		}
		if(!watchJoint)
		{
			// Runs every frame once the joint is missing, so the part falls free of the body.
			transform.parent = null;
		}
		if(!myZombie)
		{
			if(transform.parent)
				Destroy(transform.parent.gameObject);
			Destroy(gameObject);
		}
	}

}
