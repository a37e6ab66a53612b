// Stand-in for 2D Toolkit's sprite collection and sprite definition (2D Toolkit is not here; no textures).
using System;
using UnityEngine;

/// One sprite of a collection: its name, uvs, texel size and untrimmed bounds size.
[Serializable]
public class tk2dSpriteDefinition {
	public string name;
	public Vector2[] uvs;
	public Vector2 texelSize;
	public Vector3 boundsSize;
}

/// The sprites of a collection; a sprite's id is its index.
public class tk2dSpriteCollectionData : MonoBehaviour {
	public tk2dSpriteDefinition[] spriteDefinitions;

	public tk2dSpriteCollectionData inst { get { return this; } }

	/// The id of the named sprite, -1 (and an error) when there is none.
	public int GetSpriteIdByName(string name) {
		int id = Array.FindIndex(spriteDefinitions, d => d.name == name);
		if (id < 0) {
			Debug.LogError("No sprite named " + name);
		}
		return id;
	}
}
