using UnityEngine;

/// <summary>The info card's end-game button: hidden on the card shown before a first dive, shown when the card is opened mid-game.</summary>
public class InfoCardEndGameButton : MonoBehaviour
{
	public void Show()
	{
		gameObject.SetActiveRecursively(true);
	}

	public void Hide()
	{
		gameObject.SetActiveRecursively(false);
	}
}
