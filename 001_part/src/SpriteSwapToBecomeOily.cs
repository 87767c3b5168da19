/*
 * Swaps a tk2d sprite between its base name and a suffixed variant. Reset records the base name
 * from the current sprite, and the swap methods call it first if no sprite is cached.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dSprite))]
public class SpriteSwapToBecomeOily : MonoBehaviour 
{
	private tk2dSprite mySprite;
	private string spriteNameBase = string.Empty;

	private void Reset()
	{
		mySprite =GetComponent<tk2dSprite>();
		spriteNameBase = mySprite.Collection.inst.spriteDefinitions[mySprite.spriteId].name;
	}
	void Start () 
	{
		Reset();
	}
	public void GetOily(string newSuffix)
	{
		if(!mySprite)
		{
			Reset();
		}
		int spriteID = mySprite.GetSpriteIdByName(spriteNameBase + newSuffix);
		// An ID of 0 or less leaves the current sprite in place.
		if(spriteID > 0)
			mySprite.spriteId = spriteID;
	}
	public void GetClean()
	{
		if(!mySprite)
		{
			Reset();
		}
		mySprite.spriteId = mySprite.GetSpriteIdByName(spriteNameBase);
	}
}
