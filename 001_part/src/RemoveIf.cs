/*
 * Objects with this component register in a static list. Start destroys an object when the
 * RemoveAdsPurchased preference is 1, and RemoveAll destroys every registered object once, doing
 * nothing if destroyed is already set.
 */
using UnityEngine;
using System.Collections.Generic;

public class RemoveIf : MonoBehaviour
{
	public static List<RemoveIf> removeables = new List<RemoveIf>();
	public static bool destroyed = false;
	
	void Awake()
	{
		removeables.Add(this);
	}
	
	void Start ()
	{
		if (PlayerPrefs.GetInt("RemoveAdsPurchased", 0) == 1) {
			Destroy(gameObject);
			destroyed = true;
		}
	}
	
	public static void RemoveAll()
	{
		if (destroyed) {
			return;
		}
		destroyed = true;
		foreach (RemoveIf item in removeables) {
			if (item) Destroy(item.gameObject);
		}
	}
}
