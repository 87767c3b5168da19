using UnityEngine;

/// <summary>The zombie head's faces; readyToShowVictoryOrFailure is set once the victory or failure pose has been chosen.</summary>
public class ZombieHeadAnimations : MonoBehaviour
{
	public static ZombieHeadAnimations main;
	public bool readyToShowVictoryOrFailure;

	void Awake()
	{
		main = this;
	}
}
