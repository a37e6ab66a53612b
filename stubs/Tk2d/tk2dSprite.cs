// Stand-in for 2D Toolkit's sprites: tk2dSprite and tk2dTiledSprite (2D Toolkit is not here; no drawing).
using UnityEngine;

/// A sprite of a collection with colour and scale; a flip is a negative scale axis.
public class tk2dSprite : MonoBehaviour {
	public tk2dSpriteCollectionData Collection;
	public int spriteId;
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;

	public bool FlipX {
		get { return scale.x < 0f; }
		set { scale.x = Mathf.Abs(scale.x) * (value ? -1f : 1f); }
	}

	public bool FlipY {
		get { return scale.y < 0f; }
		set { scale.y = Mathf.Abs(scale.y) * (value ? -1f : 1f); }
	}

	public int GetSpriteIdByName(string name) {
		return Collection.GetSpriteIdByName(name);
	}

	public void SetSprite(int newSpriteId) {
		spriteId = newSpriteId;
	}

	public void SetSprite(string name) {
		SetSprite(GetSpriteIdByName(name));
	}

	/// Local bounds of the whole sprite: centred, the definition's size times the scale (negative on a flipped axis).
	public Bounds GetUntrimmedBounds() {
		Vector3 size = Collection.spriteDefinitions[spriteId].boundsSize;
		return new Bounds(Vector3.zero, new Vector3(size.x * scale.x, size.y * scale.y, size.z * scale.z));
	}
}

/// A sprite tiled over dimensions (in texels).
public class tk2dTiledSprite : tk2dSprite {
	public Vector2 dimensions;
}
