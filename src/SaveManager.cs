using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Star progress per stage and level, kept in one SavedData under saveKey.
/// </summary>
public class SaveManager : SingletonPersistent<SaveManager> {
	[Serializable]
	public class StageEssentials {
		public int levelCount;
		public string stageName;
	}

	[Serializable]
	public class SavedProgress : SavedData {
		public List<List<int>> stars = new List<List<int>>();
	}

	public string saveKey = "Progress";
	// Must match the shipped stage files (StageData.VerifyStageEssentials checks it).
	public StageEssentials[] stageEssentials = {
		new StageEssentials { levelCount = 8, stageName = "Forest" },
		new StageEssentials { levelCount = 8, stageName = "Desert" }
	};

	private SavedProgress progress;
	private event Action onInitialized;

	private SavedProgress Progress {
		get {
			if (progress == null) {
				Load();
			}
			return progress;
		}
	}

	void Start() {
		if (progress == null) {
			Load();
		}
	}

	/// <summary>
	/// Loads the saved progress, then runs the calls queued before it.
	/// </summary>
	private void Load() {
		progress = new SavedProgress();
		progress.LoadPlayerPref(saveKey);
		if (onInitialized != null) {
			onInitialized();
			onInitialized = null;
		}
	}

	public void InvokeNowOrOnInitialize(Action action) {
		if (progress != null) {
			action();
		} else {
			onInitialized += action;
		}
	}

	public StageEssentials GetStageEssentials(int stageIndex) {
		return stageEssentials[stageIndex];
	}

	public SavedLevelStars GetLevelStars(int stageIndex, int levelIndex) {
		List<List<int>> stars = Progress.stars;
		if (stageIndex >= 0 && stageIndex < stars.Count && levelIndex >= 0 && levelIndex < stars[stageIndex].Count) {
			return new SavedLevelStars(stars[stageIndex][levelIndex]);
		}
		return new SavedLevelStars(0);
	}

	public void SetLevelStars(int stageIndex, int levelIndex, SavedLevelStars levelStars) {
		if (stageIndex < 0) {
			return;
		}
		List<List<int>> stars = Progress.stars;
		while (stars.Count <= stageIndex) {
			stars.Add(new List<int>());
		}
		while (stars[stageIndex].Count <= levelIndex) {
			stars[stageIndex].Add(0);
		}
		stars[stageIndex][levelIndex] = levelStars.bits;
		progress.SavePlayerPref(saveKey);
	}

	/// <summary>
	/// A level is passed when it has a star; false for an index out of range.
	/// </summary>
	public bool IsLevelPassed(int stageIndex, int levelIndex) {
		return GetLevelStars(stageIndex, levelIndex).StarsEarned > 0;
	}
}
