/*
 * Drives a two-color gradient material (_ColorA foreground, _ColorB background) on the first child
 * renderer, animating both colors by property name with HOTween. SetColors stores the scene colors
 * and cancels running tweens. FadeFromBlack tweens up from black. ReportError blends to error
 * colors and keeps cycling the background toward black. ClearError blends back to the stored scene
 * colors. Start may run early from SetColors.
 */
using UnityEngine;
using Holoville.HOTween;

public class GradBackground : MonoBehaviourBase {
	private Material rampMtl;

	public float rampFgBlendTime = 4;
	public float rampBgBlendTime = 2;
	public float errorBlendTime = 0.1f;

	public Color errorColorA;
	public Color errorColorB;
	public float errorCycleDuration;

	private Color _fgColor;
	private Color _bgColor;

	public Color RampFgColor {
		get {
			return rampMtl != null ? rampMtl.GetColor("_ColorA") : Color.black;
		}
		set {
			if (rampMtl != null) {
				rampMtl.SetColor("_ColorA", value);
			}
		}
	}

	public Color RampBgColor {
		get {
			return rampMtl != null ? rampMtl.GetColor("_ColorB") : Color.black;
		}
		set {
			if (rampMtl != null) {
				rampMtl.SetColor("_ColorB", value);
			}
		}
	}

	Tweener fgTweener;
	Tweener bgTweener;
	bool isStarted;

	void Start() {
		if (!isStarted) {
			Renderer r = GetComponentInChildren<Renderer>();
			if (r != null) {
				rampMtl = r.material;
			}

			isStarted = true;
		}
	}

	void StopTweens() {
		if (fgTweener != null) {
			fgTweener.Kill();
			fgTweener = null;
		}
		if (bgTweener != null) {
			bgTweener.Kill();
			bgTweener = null;
		}
	}

	/// <summary>
	/// Calls Start itself when this runs before Unity has started the component, so the material is
	/// found first.
	/// </summary>
	public void SetColors(Color fgColor, Color bgColor) {
		if (!isStarted) {
			Start();
		}

		StopTweens();

		_fgColor = fgColor;
		_bgColor = bgColor;

		RampFgColor = fgColor;
		RampBgColor = bgColor;
	}

	/// <summary>
	/// From tweens start at black and end at the colors just set: 4 s for the foreground and 2 s
	/// for the background by default.
	/// </summary>
	public void FadeFromBlack(Color fgColor, Color bgColor) {
		SetColors(fgColor, bgColor);

		// Scene fade in
		fgTweener = HOTween.From(this, rampFgBlendTime, "RampFgColor", Color.black);
		bgTweener = HOTween.From(this, rampBgBlendTime, "RampBgColor", Color.black);
	}

	public void ReportError() {
		StopTweens();

		// Report by blending to the error colors
		fgTweener = HOTween.To(this, errorBlendTime, "RampFgColor", errorColorA);
		bgTweener = HOTween.To(this, errorBlendTime, "RampBgColor", errorColorB);

		// The background is snapped to errorColorB, then a tween toward black repeats forever with
		// cubic easing until StopTweens kills it.
		RampBgColor = errorColorB;
		bgTweener = HOTween.To(this, errorCycleDuration, new TweenParms()
		                       .Prop("RampBgColor", Color.black)
		                       .Loops(-1)
		                       .Ease(EaseType.EaseInOutCubic));
	}

	/// <summary>
	/// Uses the colors stored by the last SetColors.
	/// </summary>
	public void ClearError() {
		StopTweens();

		// Blend back to the scene colors
		fgTweener = HOTween.To(this, errorBlendTime, "RampFgColor", _fgColor);
		bgTweener = HOTween.To(this, errorBlendTime, "RampBgColor", _bgColor);
	}
}
