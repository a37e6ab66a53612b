// Stand-in for NGUI's tweens (UITweener, TweenPosition) and EventDelegate (NGUI is not here).
using System.Collections.Generic;
using UnityEngine;

/// A callback kept in a tween's finished list.
public class EventDelegate {
	public delegate void Callback();
	readonly Callback callback;

	public EventDelegate(Callback callback) {
		this.callback = callback;
	}

	public void Execute() {
		callback();
	}
}

/// Runs from 0 to 1 (forward) or back (reverse) over duration on unscaled time, only once asked to play.
public abstract class UITweener : MonoBehaviour {
	public float duration = 1f;
	float factor;
	int direction;
	readonly List<EventDelegate> onFinished = new List<EventDelegate>();

	public void PlayForward() {
		direction = 1;
	}

	public void PlayReverse() {
		direction = -1;
	}

	public void SetOnFinished(EventDelegate del) {
		onFinished.Clear();
		onFinished.Add(del);
	}

	public void RemoveOnFinished(EventDelegate del) {
		onFinished.Remove(del);
	}

	void Update() {
		if (direction == 0) {
			return;
		}
		factor = duration > 0f ? Mathf.Clamp01(factor + direction * Time.unscaledDeltaTime / duration) : (direction > 0 ? 1f : 0f);
		OnUpdate(factor);
		if (factor == (direction > 0 ? 1f : 0f)) {
			direction = 0;
			foreach (EventDelegate del in onFinished.ToArray()) {
				del.Execute();
			}
		}
	}

	/// Applies the tween at factor (0 = start, 1 = end).
	protected abstract void OnUpdate(float factor);
}

/// Moves its object's local position between from and to.
public class TweenPosition : UITweener {
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor) {
		transform.localPosition = Vector3.Lerp(from, to, factor);
	}
}
