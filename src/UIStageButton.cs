using UnityEngine;

/// <summary>
/// A stage chooser button: its stage file, and a lock until enough stars are earned in all stages.
/// </summary>
public class UIStageButton : MonoBehaviourBase {
	public TextAsset stageFile;
	public GameObject highlightObject;
	public GameObject lockObject;

	public bool DoHighlight { get; set; }
	public int LockStarsEarned { get; set; }

	public void UpdateButton() {
		SaveManager saveManager = SingletonPersistent<SaveManager>.Instance;
		int stars = 0;
		for (int stage = 0; stage < saveManager.stageEssentials.Length; stage++) {
			for (int level = 0; level < saveManager.GetStageEssentials(stage).levelCount; level++) {
				stars += saveManager.GetLevelStars(stage, level).StarsEarned;
			}
		}

		if (highlightObject != null) {
			highlightObject.SetActive(DoHighlight);
		}
		if (lockObject != null) {
			lockObject.SetActive(stars < LockStarsEarned);
		}
	}
}
