/*
 * Reports collisions to ZombieControl.main only while the object keeps its starting layer, so
 * re-layered parts stop reporting.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class TriggerCrashAnimation : MonoBehaviour
{
	private int layerAtStart;
	private void Start () 
	{
		layerAtStart = gameObject.layer;
	}
	void OnCollisionEnter(Collision c)
	{
		if(gameObject.layer == layerAtStart)
		{
			ZombieControl.main.ProcessCollision(c);
		}
	}
}
