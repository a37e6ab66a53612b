// Stand-in for 2D Toolkit's sprite animation: clips, tk2dAnimatedSprite and tk2dSpriteAnimator (2D Toolkit is not here).
using System;
using UnityEngine;

/// A named clip of frameCount frames at fps, looping or played once.
[Serializable]
public class tk2dSpriteAnimationClip {
	public enum WrapMode { Loop, Once }
	public string name;
	public int frameCount = 1;
	public float fps = 30f;
	public WrapMode wrapMode = WrapMode.Once;

	public float Duration { get { return frameCount / fps; } }
}

/// A sprite that plays clips from its clips array (a clip's id is its index), advancing on scaled time.
public class tk2dAnimatedSprite : tk2dSprite {
	public delegate void AnimationCompleteDelegate(tk2dAnimatedSprite sprite, int clipId);
	public AnimationCompleteDelegate animationCompleteDelegate;
	public tk2dSpriteAnimationClip[] clips;

	tk2dSpriteAnimationClip current;
	float clipTime;

	public bool Playing { get { return current != null; } }

	public int GetClipIdByName(string name) {
		return Array.FindIndex(clips, c => c.name == name);
	}

	public tk2dSpriteAnimationClip GetClipByName(string name) {
		int id = GetClipIdByName(name);
		return id < 0 ? null : clips[id];
	}

	public void Play(tk2dSpriteAnimationClip clip, float clipStartTime) {
		current = clip;
		clipTime = clipStartTime;
	}

	public void Play(int id) {
		Play(clips[id], 0f);
	}

	public void Play(string name) {
		Play(GetClipByName(name), 0f);
	}

	public void Stop() {
		current = null;
	}

	void Update() {
		if (current == null) {
			return;
		}
		clipTime += Time.deltaTime;
		if (current.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once && clipTime >= current.Duration) {
			int clipId = GetClipIdByName(current.name);
			current = null;
			animationCompleteDelegate?.Invoke(this, clipId);
		}
	}
}

/// Plays its default clip on scaled time.
public class tk2dSpriteAnimator : MonoBehaviour {
	public tk2dSpriteAnimationClip defaultClip;
	public bool Playing { get; private set; }
	public float ClipTime { get; private set; }

	public void Play() {
		Playing = true;
	}

	public void StopAndResetFrame() {
		Playing = false;
		ClipTime = 0f;
	}

	void Update() {
		if (Playing) {
			ClipTime += Time.deltaTime;
			if (defaultClip != null && defaultClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once && ClipTime >= defaultClip.Duration) {
				Playing = false;
			}
		}
	}
}
