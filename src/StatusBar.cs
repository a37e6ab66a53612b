/*
 * Draws a bar showing Status in 0..1. Display shows it for displayDuration seconds, moving it to
 * the parent's position and resizing the top bar each frame, then hides it. Start sizes and
 * left-aligns the sprites and hides the bar. Parent must be set before Display, because Update
 * reads its position.
 */
using UnityEngine;

public class StatusBar : MonoBehaviourBase {
	private float status;
	public Transform offsetTransform;

	public tk2dSprite barBackgroundSprite;
	public tk2dSprite barTopSprite;

	public float width = 100;
	public float borderWidth = 0.2f;
	public float displayDuration = 4;

	bool topWidthInitialized;
	float topWidthScaleFactor;

	float displayTimer;
	bool displayOn;

	private Transform parent;

	public float Status {
		get {
			return status;
		}
		set {
			status = Mathf.Clamp01(value);
		}
	}

	public Transform Parent {
		set {
			parent = value;
			transform.localPosition = Vector3.zero;
		}
	}

	public void SetOffset(Vector3 offset) {
		offsetTransform.localPosition = offset;
	}

	public void Display() {
		displayTimer = displayDuration;
	}

	void UpdateGeometry () {
		Bounds bb = barBackgroundSprite.GetUntrimmedBounds();
		// Adds a border on both sides; width 100 and border 0.2 give 100.4, scaled against the
		// background sprite's untrimmed width.
		float barWidth = width + 2 * borderWidth;
		float scaleFactor = barWidth / bb.size.x;

		// Background
		Vector3 bbScale = barBackgroundSprite.scale;
		bbScale.x *= scaleFactor;
		barBackgroundSprite.scale = bbScale;
		Transform bbTransform = barBackgroundSprite.transform;
		Vector3 bbPos = bbTransform.localPosition;
		bbTransform.localPosition = new Vector3(-0.5f * width - borderWidth, 0, bbPos.z);

		// Top
		UpdateTopWidth();
		// The top bar is anchored at the left edge, so it grows to the right as status rises.
		barTopSprite.transform.localPosition = new Vector3(-0.5f * width, 0, 0);
	}

	void UpdateTopWidth() {
		if (!topWidthInitialized) {
			Bounds bb = barTopSprite.GetUntrimmedBounds();
			// Scale per unit of width, measured once from the sprite's first scale so that later
			// resizes don't change it.
			topWidthScaleFactor = barTopSprite.scale.x / bb.size.x;
			topWidthInitialized = true;
		}
		Vector3 scale = barTopSprite.scale;
		// Status 0.5 with width 100 makes the top bar 50 units wide.
		scale.x = width * status * topWidthScaleFactor;
		barTopSprite.scale = scale;
	}

	void Start() {
		UpdateGeometry();

		ShowBar(false);
	}

	public void ShowBar(bool show) {
		barBackgroundSprite.gameObject.SetActive(show);
		barTopSprite.gameObject.SetActive(show);
		displayOn = show;
	}

	void Update() {
		if (displayTimer > 0) {
			if (!displayOn) {
				ShowBar(true);
			}

			UpdateTopWidth();
			transform.position = parent.position;
			displayTimer -= Time.deltaTime;
		} else {
			if (displayOn) {
				ShowBar(false);
			}
		}
	}
}
