using UnityEngine;

/// <summary>
/// The zombie head's faces. readyToShowVictoryOrFailure is set once the victory or failure pose has been chosen; the head's
/// animated sprite then plays "Victory" after a passed dive or "Failure" after any other, and the flag is cleared.
/// </summary>
public class ZombieHeadAnimations : MonoBehaviour
{
	public static ZombieHeadAnimations main;
	public bool readyToShowVictoryOrFailure;

	void Awake()
	{
		main = this;
	}

	void Update()
	{
		if (!readyToShowVictoryOrFailure)
			return;
		readyToShowVictoryOrFailure = false;
		tk2dAnimatedSprite face = GetComponent<tk2dAnimatedSprite>();
		face.Play(face.GetClipIdByName(InGameMenuController.main.previousJumpSucceeded ? "Victory" : "Failure"));
	}
}
