/*
 * Keeps the player's age and last stage page in PlayerPrefs, loading them in Awake and writing
 * them back on Save.
 */
using System;
using UnityEngine;

/// <summary>
/// The player's saved menu state and age, loaded on Awake.
/// </summary>
public class PlayerData : SingletonPersistent<PlayerData> {
	[Serializable]
	public class PlayerSavedData : SavedData {
		public int lastStagePageIndex = -1;
		public int age = 0;
	}

	public string saveKey = "PlayerData";
	public int minimumAge = 13;

	private PlayerSavedData savedData = new PlayerSavedData();
	public PlayerSavedData SavedData { get { return savedData; } }

	/// <summary>
	/// A fresh save has age 0, below the default minimum of 13, so it is not valid.
	/// </summary>
	public bool IsValidAge { get { return savedData.age >= minimumAge; } }

	void Awake() {
		savedData.LoadPlayerPref(saveKey);
	}

	public void Save() {
		savedData.SavePlayerPref(saveKey);
	}
}
