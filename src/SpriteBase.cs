using UnityEngine;

/// <summary>
/// Base of sprite scripts, with helpers to spawn one-shot animated sprites and stretch them along lines.
/// </summary>
public class SpriteBase : MonoBehaviourBase {
	const float randOffsetZRange = 0.05f;

	protected tk2dSprite sprite;

	public tk2dSprite Sprite {
		get {
			if (sprite == null) {
				sprite = GetComponent<tk2dSprite>();
			}
			return sprite;
		}
	}

	/// <summary>
	/// A small random depth, so overlapping sprites don't fight over the same z.
	/// </summary>
	public static float RandOffsetZ {
		get {
			return Random.Range(-randOffsetZRange, randOffsetZRange);
		}
	}

	/// <summary>
	/// Spawns a dynamic copy of prefab, scaled and tinted, playing clipName (none when null); it
	/// removes itself when its clip ends.
	/// </summary>
	public static tk2dAnimatedSprite CreateAnimSprite(GameObject prefab, string clipName, Vector3 position, Quaternion rotation, float scale, Color color) {
		GameObject go = Singleton<GameManager>.Instance.InstantiateDynamic(prefab, position, rotation);
		tk2dAnimatedSprite animSprite = go.GetComponent<tk2dAnimatedSprite>();
		animSprite.scale = animSprite.scale * scale;
		animSprite.color = color;
		animSprite.animationCompleteDelegate = GameManager.SpriteAnimComplete;
		if (clipName != null) {
			animSprite.Play(clipName);
		}
		return animSprite;
	}

	/// <summary>
	/// Lays the sprite's length (its local Y) from p0, moved on by startOffset, to p1 plus overshoot,
	/// width wide; randomFlip mirrors it across its length half of the time.
	/// </summary>
	public static void SetEndPoints(tk2dSprite sprite, Vector3 p0, Vector3 p1, float startOffset, float overshoot, bool randomFlip, float width) {
		Vector3 dir = (p1 - p0).normalized;
		Vector3 start = p0 + dir * startOffset;
		Vector3 end = p1 + dir * overshoot;

		sprite.scale = Vector3.one;
		Vector3 size = sprite.GetUntrimmedBounds().size;
		sprite.scale = new Vector3(width / size.x, (end - start).magnitude / size.y, 1f);
		if (randomFlip) {
			sprite.FlipX = Random.value < 0.5f;
		}

		Transform t = sprite.transform;
		t.position = 0.5f * (start + end);
		t.rotation = Quaternion.Euler(0f, 0f, GetZRotationFromXYDir(dir));
	}

	/// <summary>
	/// The point moved along z onto the plane at depth z.
	/// </summary>
	public static Vector3 ProjectPointToPlane(Vector3 point, float z) {
		return new Vector3(point.x, point.y, z);
	}

	/// <summary>
	/// Degrees about z that turn local Y onto dir's XY direction.
	/// </summary>
	public static float GetZRotationFromXYDir(Vector3 dir) {
		return Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90f;
	}
}
