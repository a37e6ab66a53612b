using UnityEngine;

/// <summary>
/// Plays one music track at a time, kept across scenes.
/// </summary>
public class MusicManager : SingletonPersistent<MusicManager> {
	private string trackName;
	private AudioObject track;

	/// <summary>
	/// Starts the named track unless it already plays.
	/// </summary>
	public void PlayMusic(string name, bool loop) {
		if (track != null && trackName == name) {
			return;
		}
		if (track != null) {
			Destroy(track.gameObject);
		}
		trackName = name;
		track = AudioController.Play(name);
		track.GetComponent<AudioSource>().loop = loop;
		track.transform.parent = transform;
	}
}
