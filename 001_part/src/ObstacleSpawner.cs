/*
 * Creates spawnCount copies of a prefab around the spawner and keeps them in an array so Despawn
 * can destroy them later. Each copy with an ObstacleMover gets fresh random properties, its own
 * restart point and a random head start of up to presimulateMovementRandomlyUpTo seconds. This
 * spreads the looping units out instead of bunching them at the spawn point. ObstacleRandomness
 * then optionally rescales either the child sprites or the transform.
 */
using System;
using UnityEngine;

public class ObstacleSpawner : MonoBehaviour 
{
	public GameObject spawnPrefab = null;
	public int spawnCount;
	public float positionRandomization = 1;

	public ObstacleRandomness randomnessUponSpawning;
	private GameObject[] allSpawnedObjects = null;
	public float presimulateMovementRandomlyUpTo = 10;

	public void Spawn()
	{
		allSpawnedObjects = new GameObject[spawnCount];
		for (int i = 0; i < spawnCount; i++)
		{
			// onUnitSphere returns a point on the sphere's surface, so each offset is exactly
			// positionRandomization long.
			allSpawnedObjects[i] = Instantiate(spawnPrefab, transform.position + UnityEngine.Random.onUnitSphere * positionRandomization, Quaternion.identity) as GameObject;
			
			ObstacleMover mover = allSpawnedObjects[i].GetComponent<ObstacleMover>();
			if (mover)
			{
				mover.RandomizeProperties();
				mover.positionToRestartTo = transform.position + UnityEngine.Random.onUnitSphere*positionRandomization;
				mover.PresimulateMovement(UnityEngine.Random.Range(0,presimulateMovementRandomlyUpTo));
			}
			
			if (randomnessUponSpawning != null && randomnessUponSpawning.doesChangeScale)
			{
				float randomValue = UnityEngine.Random.Range(randomnessUponSpawning.minScale, randomnessUponSpawning.maxScale);
				if (randomnessUponSpawning.scaleSpriteComponent == true)
				{
					var sprites = allSpawnedObjects[i].GetComponentsInChildren<tk2dSprite>();
					if (sprites != null && sprites.Length > 0)
					{
						foreach (var sprite in sprites)
						{
							sprite.scale = new Vector3(randomValue, randomValue, randomValue);
						}
					}
					
				}
				else
				{
					// This replaces the scale the mover just rolled, until the mover wraps and
					// rolls again.
					allSpawnedObjects[i].transform.localScale = new Vector3(randomValue, randomValue, randomValue);
				}
			}
		}
	}

	public void Despawn()
	{
		if (allSpawnedObjects != null)
		{
			for (int i = 0; i < allSpawnedObjects.Length; i++)
			{
				if (allSpawnedObjects[i] != null)
				{
					Destroy(allSpawnedObjects[i]);
				}
			}
			// Clearing the array makes a second Despawn a no-op.
			allSpawnedObjects = null;
		}
	}
}

[Serializable]
public class ObstacleRandomness
{
	public bool doesChangeScale = true;
	public float minScale = 1;
	public float maxScale = 1;
	public bool scaleSpriteComponent = true;
}
