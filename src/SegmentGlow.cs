using UnityEngine;

public class SegmentGlow : SpriteBase {
	#region Members

	public float		width = 10f;
	public float		widthVariation = 0.2f;
	float				spriteWidthRatio;
	float				boostWidthTimer = 0f;
	float				boostWidthMultiplier = 1f;
	float				boostWidthDuration;

	bool				doFade = false;
	bool 				fadeOut = true;
	public bool			destroyOnFade = true;
	float				fadeDuration;
	float				fadeTimer;

	#endregion

	#region Init

	void Start () {
		sprite = Sprite;

		// Find the ratio of the sprite's scale to the width of the geometry, so that the sprite
		// may be resized so the geometry matches desired width.
		Bounds untrimmedBounds = sprite.GetUntrimmedBounds();
		float width = untrimmedBounds.size.x;
		float scaleX = sprite.scale.x;

		// Converts a world width into sprite scale: bounds width 2 at scale 1 gives ratio 0.5, so
		// a width of 10 needs scale 5.
		spriteWidthRatio = scaleX / width;

		boostWidthTimer = 0f;
	}
	
	#endregion
	
	#region Shutdown
	
	void OnDestroy() {
		doFade = false;
		fadeOut = true;
	}
	
	#endregion
	
	#region Update

	void Update () {
		float useWidth = width;

		if (boostWidthTimer > 0f) {
			// The boost multiplier starts at its full value and eases toward 1 as the timer runs
			// down.
			float progress = boostWidthTimer / boostWidthDuration;
			float mult = Mathf.Lerp(1f, boostWidthMultiplier, progress);
			useWidth *= mult;

			boostWidthTimer -= Time.deltaTime;
		}

		if (doFade) {
			if (fadeTimer <= 0) {
				// A completed fade-out destroys or hides the glow; a completed fade-in just stops
				// fading at full width.
				if (fadeOut) {
					// And destroy ourself.
					if (destroyOnFade) {
						GameManager.Destroy(gameObject);
					} else {
						gameObject.SetActive(false);
						doFade = false;
					}

					return;
				} else {
					doFade = false;
				}
			}

			// Set the width according to fade ratio.
			float progress = Mathf.Max(fadeTimer / fadeDuration, 0f);
			if (!fadeOut) {
				progress = 1f - progress;
			}

			useWidth *= progress;

			fadeTimer -= Time.deltaTime;
		}

		float worldWidth = useWidth * (1f + widthVariation * (Random.Range(-1f, 1f)));
		float scaleX = worldWidth * spriteWidthRatio;
		Vector3 scale = sprite.scale;
		// Keeps the sign of scale.x so a mirrored sprite stays mirrored.
		scale.x = Mathf.Sign(scale.x) * scaleX;
		sprite.scale = scale;
	}
	
	#endregion
	
	#region Actions

	/// <summary>
	/// Boost the width of the glow over duration seconds.
	/// </summary>
	public void BoostWidth(float multiplier, float duration) {
		// Shows the glow again in case a fade-out without destroyOnFade hid it.
		gameObject.SetActive(true);

		boostWidthMultiplier = multiplier;
		boostWidthDuration = duration;
		boostWidthTimer = duration;
	}

	/// <summary>
	/// Fade the width of the glow to zero over duration seconds.
	/// </summary>
	public void DoFadeOut(float duration) {
		doFade = true;
		fadeOut = true;
		fadeTimer = duration;
		fadeDuration = duration;
	}

	/// <summary>
	/// Fade the width of the glow from zero over duration seconds.
	/// </summary>
	public void DoFadeIn(float duration) {
		gameObject.SetActive(true);
		doFade = true;
		fadeOut = false;
		fadeTimer = duration;
		fadeDuration = duration;
	}

	#endregion
}
