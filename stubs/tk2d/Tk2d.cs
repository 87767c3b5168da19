// Stand-in for the 2D Toolkit (tk2d) plug-in: the platform choice, sprites and their collections,
// and text meshes, keeping the state the game sets and reads back. Missing art is a blank
// placeholder: a collection gives each sprite name a stable id the first time it is asked for.
using System.Collections.Generic;
using UnityEngine;

public static class tk2dSystem
{
	/// <summary>The asset platform ("1x", "2x") chosen before any sprite loads.</summary>
	public static string CurrentPlatform = "";
}

public class tk2dSpriteDefinition
{
	public string name;
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
	static tk2dSpriteCollectionData shared;
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

	/// <summary>The collection sprites use when none was given them.</summary>
	internal static tk2dSpriteCollectionData Shared
	{
		get
		{
			if (shared == null) shared = StandIn.Engine.MakePrefab("Sprite Collection").AddComponent<tk2dSpriteCollectionData>();
			return shared;
		}
	}

	public tk2dSpriteCollectionData inst { get { return this; } }

	public int GetSpriteIdByName(string name)
	{
		for (int i = 0; i < spriteDefinitions.Length; i++)
			if (spriteDefinitions[i].name == name) return i;
		var list = new List<tk2dSpriteDefinition>(spriteDefinitions) { new tk2dSpriteDefinition { name = name } };
		spriteDefinitions = list.ToArray();
		return list.Count - 1;
	}
}

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class tk2dSprite : MonoBehaviour
{
	[SerializeField] tk2dSpriteCollectionData spriteCollection;
	public int spriteId;
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;

	public tk2dSpriteCollectionData collection
	{
		get { if (spriteCollection == null) spriteCollection = tk2dSpriteCollectionData.Shared; return spriteCollection; }
		set { spriteCollection = value; }
	}

	public tk2dSpriteCollectionData Collection { get { return collection; } }

	public int GetSpriteIdByName(string name) { return collection.GetSpriteIdByName(name); }

	public void SwitchCollectionAndSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		collection = newCollection;
		spriteId = newSpriteId;
	}

	public void Build() { }
	public void MakePixelPerfect() { }
}

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	public int maxChars = 16;

	public void Commit() { }
}
