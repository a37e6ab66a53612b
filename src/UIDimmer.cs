using UnityEngine;

/// <summary>
/// Screen dimmer: shows or hides its panel, fading over fadeDuration (unscaled time) when animated.
/// </summary>
public class UIDimmer : Singleton<UIDimmer> {
	public GameObject panel;
	public float fadeDuration = 0.3f;
	public float maxAlpha = 0.7f;

	/// <summary>
	/// Raised when the dimmer becomes fully shown.
	/// </summary>
	public event System.Action OnActivated;

	private bool isActive;
	private float level;
	private bool raisePending;

	public void SetActive(bool active, bool animate) {
		isActive = active;
		raisePending = active;
		if (!animate) {
			level = active ? 1f : 0f;
		}
		Apply();
	}

	void Update() {
		level = Mathf.Clamp01(level + (isActive ? 1f : -1f) * Time.unscaledDeltaTime / fadeDuration);
		Apply();
	}

	private void Apply() {
		if (panel != null) {
			panel.SetActive(level > 0f);
			Renderer panelRenderer = panel.GetComponent<Renderer>();
			if (panelRenderer != null) {
				panelRenderer.material.color = new Color(0f, 0f, 0f, maxAlpha * level);
			}
		}
		if (raisePending && level >= 1f) {
			raisePending = false;
			if (OnActivated != null) {
				OnActivated();
			}
		}
	}
}
