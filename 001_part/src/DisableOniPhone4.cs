/*
 * On iPhone 4 hardware it destroys each listed object immediately during Awake, and in every case
 * it then destroys its own object.
 */
using UnityEngine;

public class DisableOniPhone4 : MonoBehaviour
{
	public GameObject[] objectsToDestroyIphone4;
	
	void Awake()
	{
		if (iPhone.generation == iPhoneGeneration.iPhone4 && objectsToDestroyIphone4 != null) {
			foreach (var item in objectsToDestroyIphone4) {
				DestroyImmediate(item);
			}
		}
		
		Destroy (this.gameObject);
	}
}
