using UnityEngine;

public class GetOilyContainer : MonoBehaviour 
{
	void OnTriggerEnter(Collider c)
	{
		if(!OilContainer.main.IsInLayerMask(c.gameObject, OilContainer.main.defaultSplashForLayers))
		{
			return; // Colliders aren't in the default layer mask: nothing should happen.
		}
		// The zombie is matched by its own collider or by a collider whose parent is the zombie.
		bool colliderIsZombie = c == ZombieControl.main.collider || 
								c.transform.parent == ZombieControl.main.transform;
		if(!colliderIsZombie) // The zombie is already oily
		{
			c.gameObject.BroadcastMessage("GetOily", OilContainer.main.oilyStringSuffix, SendMessageOptions.DontRequireReceiver);
		}
	}
}
