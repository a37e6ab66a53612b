// Stand-in for the Audio Toolkit plug-in (not here; no sound): AudioController.Play and its AudioObject.
using UnityEngine;

/// A playing sound: an object with an AudioSource, removed once its delay and play time have passed unless it loops.
public class AudioObject : MonoBehaviour {
	public float timeLeft;

	void Update() {
		// Sound plays in real time, whatever the time scale.
		timeLeft -= Time.unscaledDeltaTime;
		if (timeLeft <= 0f && !GetComponent<AudioSource>().loop) {
			Destroy(gameObject);
		}
	}
}

public static class AudioController {
	/// There are no clips here: every sound counts as this long (seconds).
	public const float ClipLength = 1f;

	public static AudioObject Play(string audioID) {
		return Play(audioID, 1f, 0f, 0f);
	}

	public static AudioObject Play(string audioID, float volume, float delay, float startTime) {
		GameObject go = new GameObject("AudioObject " + audioID);
		go.AddComponent<AudioSource>().volume = volume;
		AudioObject audio = go.AddComponent<AudioObject>();
		audio.timeLeft = delay + Mathf.Max(ClipLength - startTime, 0f);
		return audio;
	}
}
