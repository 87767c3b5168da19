/*
 * Fires a one-shot blast on the first physics step: an optional camera shake, then a push on every
 * rigidbody within myRadius. Rigidbodies on the zombie or its children get a mass-independent
 * velocity change of powerForZombie along the line from the blast to the zombie root. Other bodies
 * get a normal explosion force.
 */
using UnityEngine;

public class Explode : MonoBehaviour 
{
	public float myRadius = 4;
	public float power = 5;
	public float powerForZombie = 50;
	private bool exploded = false;
	public float shakeCameraMagnitude = 0;
	public float shakeCameraDuration = 0;
	
	void FixedUpdate () 
	{
		if (exploded == false)
		{
			if (shakeCameraMagnitude > 0)
			{
				CameraFollower.main.Shake(shakeCameraMagnitude, shakeCameraDuration);
			}
		
			Collider[] hits = Physics.OverlapSphere(transform.position, myRadius);
			Debug.Log("Applying explosion force to "+hits.Length+" objects", this);
			
			Vector3 vectorTowardsZombie = (ZombieControl.main.transform.position - transform.position).normalized;
			
			for (int i = 0; i < hits.Length; i++)
			{
				if (hits[i].attachedRigidbody)
				{
					if (hits[i].attachedRigidbody.transform.IsChildOf(ZombieControl.main.transform))
					{
						hits[i].attachedRigidbody.AddForce(vectorTowardsZombie * powerForZombie, ForceMode.VelocityChange);
					}
					else
					{
						hits[i].attachedRigidbody.AddExplosionForce(power, transform.position, myRadius);
					}
				}
			}
		}
		// Set after the first step, so later FixedUpdate calls do nothing.
		exploded = true;
	}
}
