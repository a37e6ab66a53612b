/*
 * Grows a ring from startScale to endScale with cubic ease-out while fading its material colour to
 * transparent black over expandTime. It then kills both tweens and destroys the object.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class ExpandRing : MonoBehaviourBase {
	public float startScale = 2f;
	public float endScale = 10f;
	
	public float expandTime = 2f;
	
	Tweener scaleTween;
	Tweener colorTween;
	
	void Start() {
		transform.localScale = new Vector3(startScale, startScale, startScale);
		
		if (scaleTween == null) {
			// AutoKill(false) keeps the tweener alive, so a later Start can Restart it instead of
			// creating another.
			scaleTween = HOTween.To(transform, expandTime,
				new TweenParms().Prop("localScale", new Vector3(endScale, endScale, endScale), false)
			                .Ease(EaseType.EaseOutCubic)
			                .OnComplete(Complete)
			                .AutoKill(false)
			);
		} else {
			scaleTween.Restart();
		}
		
		if (colorTween == null) {
			colorTween = HOTween.To(GetComponent<Renderer>().material, expandTime,
				new TweenParms().Prop("color", new Color(0, 0, 0, 0), false)
			                .AutoKill(false)
			);
		} else {
			colorTween.Restart();
		}
	}
	
	/// <summary>
	/// Only the scale tween calls this, but both tweens share expandTime, so the fade has finished
	/// too.
	/// </summary>
	void Complete(TweenEvent data) {
		scaleTween.Kill();
		colorTween.Kill();
		GameManager.Destroy(gameObject);
	}
}
