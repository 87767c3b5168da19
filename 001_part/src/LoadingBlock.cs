/*
 * Exposes the most recently awakened instance statically so callers can show or hide its object
 * hierarchy.
 */
using UnityEngine;

public class LoadingBlock : MonoBehaviour {

    public static LoadingBlock main;
	
	void Awake() {
		main = this;
	}
	
	public void Hide() {
		gameObject.SetActiveRecursively(false);
	}
	
	public void Show() {
		gameObject.SetActiveRecursively(true);
	}
}
