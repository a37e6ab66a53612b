using UnityEngine;

/// <summary>
/// Class to grow a segment from one end point to another.
/// </summary>
public class GrowingSegment : MonoBehaviourBase {
	#region Members

	public delegate void OnGrownDelegate(GrowingSegment segment);

	protected tk2dTiledSprite sprite;

	private float				growDuration;
	private float				growTimer;
	private bool				isGrown;
	private float				spriteDimensionX;
	private SpellShapeSegment 	segment;
	private OnGrownDelegate 	onGrown;

	#endregion

	#region Properties

	protected tk2dTiledSprite Sprite {
		get {
			if (sprite == null) {
				sprite = GetComponent<tk2dTiledSprite>();
			}
			return sprite;
		}
	}

	public bool IsGrown {
		get {
			return isGrown;
		}
	}

	public SpellShapeSegment Segment {
		get {
			return segment;
		}
	}

	#endregion

	#region Init

	/// <summary>
	/// Caches the sprite; StartGrowth fetches it again because it may run before Start.
	/// </summary>
	protected void Start () {
        sprite = Sprite;
	}

	#endregion

	#region Actions

	/// <summary>
	/// Grow the segment from startPos to endPos over duration secs.
	/// </summary>
	public void StartGrowth(SpellShapeSegment startSegment, Vector3 startPos, Vector3 endPos, float duration, OnGrownDelegate onGrownCallback) {
		onGrown = onGrownCallback;

		segment = startSegment;

		growDuration = duration;
		// Counts down from the full duration so progress runs from 0 to 1.
		growTimer = growDuration;
		isGrown = false;

		sprite = Sprite;

		// Orientate the segment.
		Transform trans = transform;

		Vector3 dir = endPos - startPos;
		float length = dir.magnitude;

		// Adds 90 degrees because the tiled sprite's length runs along its local X.
		trans.rotation = Quaternion.Euler(0f, 0f, SpriteBase.GetZRotationFromXYDir(dir) + 90f);
		// Random depth offset keeps overlapping segments from z-fighting.
		trans.position = startPos + new Vector3(0, 0, SpriteBase.RandOffsetZ);

		// Find the sprite's texel size, then find the number of texels that make up length.
		tk2dSpriteDefinition def = sprite.Collection.inst.spriteDefinitions[sprite.spriteId];
		float texelSize = def.texelSize.x;
		
		Vector2 dims = sprite.dimensions;
		// Dimensions are in texels, so world length is divided by texel size times scale; 10 units
		// with texel 0.1 and scale 1 gives 100 texels.
		spriteDimensionX = length / (texelSize * sprite.scale.x);
		dims.x = spriteDimensionX;
		sprite.dimensions = dims;

		UpdateGeometry(0f);
	}

	#endregion

	#region Update

	void Update () {
		if (!isGrown) {
			// Counting down...
			growTimer -= Time.deltaTime;
			// The callback fires once, before the final geometry update at full length.
			if (growTimer < 0f) {
				isGrown = true;
				growTimer = 0f;
				
				if (onGrown != null) {
					onGrown(this);
				}
			}
			
			// After the timer is clamped to zero, progress is exactly 1.
			UpdateGeometry(1f - growTimer / growDuration);
		}
	}

	protected void UpdateGeometry(float progress) {
		Vector2 dims = sprite.dimensions;
		dims.x = Mathf.Lerp(0f, spriteDimensionX, progress);
		sprite.dimensions = dims;
	}

	#endregion
}
