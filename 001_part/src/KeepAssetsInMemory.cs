/*
 * Keeps this component and every listed texture alive across scene loads.
 */
using UnityEngine;

public class KeepAssetsInMemory : MonoBehaviour {

	public Texture2D[] bigAssets;

	void Start () 
	{
		DontDestroyOnLoad(this);

		for (int i = 0; i < bigAssets.Length; i++)
			DontDestroyOnLoad(bigAssets[i]);
	}
}
