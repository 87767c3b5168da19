/*
 * Manages the launch platforms and zombie respawns. Awake gathers the child StartPosition
 * components, gives each a height between lowestPositionHeight and highestPositionHeight by its y
 * position, and publishes itself as main. ResetZombie spawns a new zombie above a platform,
 * remembers that platform for later resets, restores time settings, clears the previous jump's
 * failure flags, and schedules the physical-objects prefab to respawn 0.1 seconds later.
 */
using UnityEngine;

public class StartPositions : MonoBehaviour 
{
	public GameObject spawnedZombie;
	public Vector3 offsetFromBasePosition;
	public StartPosition[] startPositions;
	public static StartPositions main;
	private GameObject spawnedPhysicalObjects;
	private StartPosition mostRecentPosition;
	private bool waitingToRespawn=false;

	public float highestPositionHeight=110;
	public float lowestPositionHeight=10;

	public int platformCount
	{
		get{return startPositions.Length;}
	}
	void Awake()
	{
		startPositions = GetComponentsInChildren<StartPosition>();
		SetAllChildrenHeights();
		main = this;
	}
	void Start()
	{
		if(spawnedZombie)
		{
			// Any zombie already assigned in the scene is removed before the current competition's
			// prefab is placed at the origin.
			Destroy(spawnedZombie.gameObject);
		}
		spawnedZombie = Instantiate(CompetitionSequenceBase.current.zombiePrefab, Vector3.zero, Quaternion.identity) as GameObject;
	}
	[ContextMenu("Reset Children")]
	public void SetAllChildrenHeights()
	{
		startPositions = GetComponentsInChildren<StartPosition>();
		StartPosition lowestPosition = null;
		StartPosition highestPosition = null;
		foreach(StartPosition sp in startPositions)
		{
			if(lowestPosition == null || sp.transform.position.y < lowestPosition.transform.position.y)
				lowestPosition = sp;
			if(highestPosition == null || sp.transform.position.y > highestPosition.transform.position.y)
				highestPosition = sp;
		}
		foreach(StartPosition sp in startPositions)
		{
			// Each platform's y position is mapped onto the lowest to highest height range. With
			// only one platform, or all platforms level, each gets the lowest height.
			float heightPercent = highestPosition.transform.position.y == lowestPosition.transform.position.y ? 0 : (sp.transform.position.y-lowestPosition.transform.position.y)/(highestPosition.transform.position.y-lowestPosition.transform.position.y);
			// Example: lowest y 0, highest y 20, a platform at y 5 gives heightPercent 0.25 and a
			// height of Lerp(10, 110, 0.25) = 35.
			sp.myHeight = Mathf.Lerp(lowestPositionHeight, highestPositionHeight, heightPercent);
		}
	}
	public void ResetZombie(StartPosition newPosition=null)
	{
		// With no argument the remembered platform is reused; a given platform replaces the
		// remembered one.
		if(!newPosition)
		{
			if(!mostRecentPosition)
			{
				Debug.LogWarning("Trying to reset the zombie but we don't know where to reset to!");
				return;
			}
			newPosition = mostRecentPosition;

		}
		else
		{
			mostRecentPosition = newPosition;
		}

		Score.needsToAdvanceLevelOnStart = false;
		//Destroy the old ones first
		if(spawnedPhysicalObjects)
			Destroy(spawnedPhysicalObjects);

		// Restores normal speed and a 0.02 second physics step before the new zombie spawns.
		Time.timeScale = 1;
		Time.fixedDeltaTime = 0.02f;
		//Then instantiate new ones
		spawnedZombie = Instantiate(CompetitionSequenceBase.current.zombiePrefab, newPosition.transform.position+offsetFromBasePosition, Quaternion.identity) as GameObject;
		// Other code reaches the zombie through this static, so it must point at the new instance
		// before the camera and menus react.
		ZombieControl.main = spawnedZombie.GetComponent<ZombieControl>();
		ZombieControl.main.canBeLaunched = true;
		if(!waitingToRespawn)
			Invoke("RespawnPhysicalObjects", 0.1f);//A quick hack to reduce the amount of coroutine this thing is doing, if it's still waiting to invoke (newProtoZombieSystem)
		// Cleared again only in RespawnPhysicalObjects, so resets inside the 0.1 second window
		// share the one pending respawn.
		waitingToRespawn = true;

		InGameMenuController.main.rotateHuboButton.submenuActive = false;

		CameraFollower.main.OnResetZombie();

		InGameMenuController.main.previousJumpFailedByCannonballing = false;
		InGameMenuController.main.previousJumpFailedByCollision = false;
		InGameMenuController.main.previousJumpFailedByDirection = false;
		InGameMenuController.main.previousJumpFailedByPoints = false;
		InGameMenuController.main.previousJumpFailedByTrick = false;
		InGameMenuController.main.previousJumpSpinWasWrongDirection = false;
		InGameMenuController.main.previousJumpSpunTooFar = false;
		InGameMenuController.main.previousJumpSucceeded = false;
	}
	private void RespawnPhysicalObjects()
	{
		// With no prefab nothing spawns, but the flag is still cleared.
		if(CompetitionSequenceBase.current.physicalObjectsPrefab)
			spawnedPhysicalObjects = Instantiate(CompetitionSequenceBase.current.physicalObjectsPrefab) as GameObject;
		waitingToRespawn = false;
	}
}
