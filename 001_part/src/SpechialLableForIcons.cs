using System.Collections;
using UnityEngine;

public class SpechialLableForIcons : MonoBehaviour {

	// Use this for initialization
	void Start () {

		// Only the children are hidden: this object stays active so that Update can show them.
		gameObject.SetActiveRecursively(false);
		gameObject.active = true;

		if (SequenceCollection.HasPlayedMode(ModeType.FriendMode) == true) {
			// Removed for good once friend mode has been played.
			Destroy(gameObject);
		}
	}

	void Update() {
		// FindByMode must return a collection here.
		if (SequenceCollection.FindByMode(ModeType.FriendMode).isUnlocked == true) {
			// This starts a new coroutine every frame while unlocked; the label appears 10 seconds
			// after the first.
			StartCoroutine(ActivateSpechialLabel());
		} else {
			gameObject.SetActiveRecursively(false);
		}
	}

	IEnumerator ActivateSpechialLabel() {
		yield return new WaitForSeconds(10.0f);
		
		gameObject.SetActiveRecursively(true);
	}

}
