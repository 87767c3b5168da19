/*
 * Shows a price as a number with an icon, a free label when the cost is zero, or nothing at all
 * after Hide.
 */
using UnityEngine;

public class ButtonCost : MonoBehaviour 
{
	public tk2dTextMesh freeText;
	public tk2dTextMesh textLabel;
	public tk2dSprite icon;
	
	public void SetCost(int cost)
	{
		// Negative costs take the numbered branch.
		if ( cost == 0 )
		{
			textLabel.gameObject.active = false;
			icon.gameObject.active = false;
			freeText.gameObject.active = true;
		}
		else
		{
			textLabel.gameObject.active = true;
			icon.gameObject.active = true;
			freeText.gameObject.active = false;
			textLabel.text = cost.ToString();
		}
	}
	
	public void Hide()
	{
		textLabel.gameObject.active = false;
		icon.gameObject.active = false;
		freeText.gameObject.active = false;
	}
}
