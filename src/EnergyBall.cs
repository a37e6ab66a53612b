/*
 * Drives a glowing ball whose sprites shrink as a countdown runs out. Activate sets the time and
 * tints the glow and both cross flares; Update then lowers the timer each frame and rescales every
 * sprite from the time left. When the timer reaches zero, a non-permanent ball raises
 * OnTimerComplete and hides itself. A permanent ball stays on at the fixed permanentSize.
 */
using UnityEngine;
using Holoville.HOTween;

public class EnergyBall : MonoBehaviourBase {
	#region Members

	public tk2dSprite centerSprite;
	public tk2dSprite glowSprite;
	public tk2dSprite crossFlareHorizontalSprite;
	public tk2dSprite crossFlareVerticalSprite;

	/// <summary>
	/// Seconds left; TimeRemaining exposes it and Update clamps it at zero.
	/// </summary>
	float fadeTimer = 0f;

	public float   areaPerSecond = 4f;
	public float   glowWidthMult = 1f;
	public float   glowSizzleVariation	= 0.2f;
	public float   crossFlareWidthRatio	= 0.66f;
	public float   centerSpriteScale	= 0.5f;
	public float crossFlareWidth = 50f;
	public float crossFlareWidthMaxRatio = 2f;
	public float permanentSize = 5f;

	
	bool isPermanent = false;

	#endregion

	#region Properties

    public event System.Action OnTimerComplete;

    public float TimeRemaining
    {
        get { return fadeTimer; }
    }

    public bool IsPermanent
    {
        get { return isPermanent; }
    }

	#endregion

	#region Init

	void Start() {

	}

	public void SetActive(bool active) {
		// An expired ball cannot be re-shown this way (Activate must give it new time first); a
		// permanent one runs on at 0 and can.
		if (fadeTimer <= 0f && !isPermanent) {
			active = false;
		}
		gameObject.SetActive(active);
	}

	public void Activate(float time, Color glowColor) {
		fadeTimer = time;
		gameObject.SetActive(true);
		glowSprite.color = glowColor;
		crossFlareHorizontalSprite.color = glowColor;
		crossFlareVerticalSprite.color = glowColor;
	}

	public void SetPermanent(bool permanent) {
		isPermanent = permanent;
	}

	#endregion
	
	#region Update

	void Update () {
		fadeTimer = Mathf.Max(0f, fadeTimer - Time.deltaTime);

		if (fadeTimer <= 0f) {
			fadeTimer = 0f;

			if (!isPermanent) {
				if (OnTimerComplete != null) {
					OnTimerComplete();
				}

				gameObject.SetActive(false);
				return;
			}
		}

		float size;

		if (isPermanent) {
			size = permanentSize;
		} else {
			// Size is the square root of time times areaPerSecond, so area, not width, falls
			// linearly: 4 s at 4 per second gives area 16 and size 4.
			float area = fadeTimer * areaPerSecond;

			size = Mathf.Sqrt(area);
		}

		centerSprite.scale = new Vector3(centerSpriteScale * size, centerSpriteScale * size, 1f);
		
		float glowWidth = size * glowWidthMult;
		// Random jitter of plus or minus half the variation: at 0.2 the glow scales between 0.9
		// and 1.1 of glowWidth each frame.
		float glowSizzleWidth = glowWidth * (1f + glowSizzleVariation * Random.Range(-0.5f, 0.5f));
		glowSprite.scale = new Vector3(
				glowSizzleWidth,
				glowSizzleWidth,
				glowSizzleWidth
			);

		float maxFlareWidth = glowSizzleWidth * crossFlareWidthMaxRatio;
		// Flare thickness is capped at glow width times the ratio: glow 5 and ratio 2 cap 50 down
		// to 10.
		float useFlareWidth = (crossFlareWidth < maxFlareWidth) ? crossFlareWidth : maxFlareWidth;

		crossFlareHorizontalSprite.scale = new Vector3(
			glowSizzleWidth,
			useFlareWidth,
			1f
		);

		// Dividing by 0.66 makes the vertical flare about 1.5 times as long as the horizontal one.
		crossFlareVerticalSprite.scale = new Vector3(
				glowSizzleWidth / crossFlareWidthRatio,
				useFlareWidth,
				1f
			);
	}
	
	#endregion
}
