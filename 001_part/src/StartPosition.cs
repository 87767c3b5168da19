/*
 * Holds one start platform's setup: colliders it can switch on or off, obstacle spawners, and
 * submenus to show before play. Initialize clears earlier spawns through DeInitialize, then shows
 * the submenus until a tap or click. It spawns every listed spawner plus one random pick. The
 * platform's best jump score is kept in PlayerPrefs, keyed by level and rounded height.
 */
using UnityEngine;
using System.Collections;

/**
 * Manages a start platform's height, highest score on each platform, nearby colliders and obstacle spawners.
 */
public class StartPosition : MonoBehaviour
{
	public Collider[] nearbyColliders;
	public float myHeight;
	public SubmenuController[] bringForwardSubmenuBeforeLevel;
	public ObstacleSpawner[] enableAllSpawners;
	public ObstacleSpawner[] enableOneRandomSpawner;
	private ObstacleSpawner randomSpawnerEnabled;
	public string[] dialogTexts;
	public int highestScoreOnJump
	{
		get
		{
			// The key uses the rounded height, so in level Mine a height of 12.4 gives
			// "Mine_Pl12_highJumpScore". Platforms whose heights round to the same value share one
			// record.
			return PlayerPrefs.GetInt(Score.currentLevel + "_Pl" + Mathf.RoundToInt(myHeight) + "_highJumpScore", 0);
		}
		set
		{
			PlayerPrefs.SetInt(Score.currentLevel + "_Pl" + Mathf.RoundToInt(myHeight) + "_highJumpScore", value);
		}
	}

	public bool isBeingDebugged;

	public void DisableNearbyColliders()
	{
		for(int i = 0; i < nearbyColliders.Length; i++)
		{
			nearbyColliders[i].enabled = false;
		}
	}
	public void EnableNearbyColliders()
	{
		for(int i = 0; i < nearbyColliders.Length; i++)
		{
			nearbyColliders[i].enabled = true;
		}
	}
	public void DeInitialize()
	{
		for(int i = 0; i < enableAllSpawners.Length; i++)
		{
			enableAllSpawners[i].Despawn();
		}
		if(randomSpawnerEnabled)
		{
			randomSpawnerEnabled.Despawn();
			randomSpawnerEnabled = null;
		}
	}
	public void Initialize()
	{
		// Clears what the previous call spawned before spawning again.
		DeInitialize();
		if(bringForwardSubmenuBeforeLevel != null && bringForwardSubmenuBeforeLevel.Length > 0)
		{
			for(int i = 0; i < bringForwardSubmenuBeforeLevel.Length; i++)
			{
				bringForwardSubmenuBeforeLevel[i].submenuActive = true;
			}
			StartCoroutine(DisableSubmenusAfterKeypress());
		}
		for(int i = 0; i < enableAllSpawners.Length; i++)
		{
			enableAllSpawners[i].Spawn();
		}
		if(enableOneRandomSpawner != null && enableOneRandomSpawner.Length > 0)
		{
			// The int overload of Random.Range excludes the upper bound, so three entries give an
			// index of 0, 1 or 2.
			randomSpawnerEnabled = enableOneRandomSpawner[Random.Range(0, enableOneRandomSpawner.Length)];
			randomSpawnerEnabled.Spawn();
		}
		else
		{
			randomSpawnerEnabled = null;
		}
	}
	public IEnumerator DisableSubmenusAfterKeypress()
	{
		// Polls once a frame until a tap or click, then hides the submenus that Initialize brought
		// forward.
		while(!Utilities.IsTappingOrClicking())
		{
			yield return 0;
		}
		for(int i = 0; i < bringForwardSubmenuBeforeLevel.Length; i++)
		{
			bringForwardSubmenuBeforeLevel[i].submenuActive = false;
		}
	}
}
