/*
 * Trigger sets the same NewMenuController.shareContinue flag that FacebookShareButton sets.
 */
using UnityEngine;

public class FacebookSkipButton : MonoBehaviour {
	
	void Trigger () {
		NewMenuController.shareContinue = true;
	}
}
