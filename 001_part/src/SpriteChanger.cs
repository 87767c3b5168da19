/*
 * Caches the sprite and its collection on wake, so SetSpriteId can switch sprites within that same
 * collection.
 */
using UnityEngine;

public class SpriteChanger : MonoBehaviour {
	
	tk2dSprite sprite;
	tk2dSpriteCollectionData spriteCollection;
	
	// Use this for initialization
	void Awake () {
		sprite = GetComponent("tk2dSprite") as tk2dSprite;
		spriteCollection = sprite.collection;
	}
	
	void SetSpriteId( int id )
	{
		sprite.SwitchCollectionAndSprite(spriteCollection,id);
	}
}
