using System;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Saved state: the public fields as JSON text, kept in PlayerPrefs under a key.
/// </summary>
[Serializable]
public class SavedData {
	// Replace, so lists and dictionaries read from text are not appended to the old ones.
	private static readonly JsonSerializerSettings settings = new JsonSerializerSettings {
		ObjectCreationHandling = ObjectCreationHandling.Replace
	};
	private string playerPrefKey;

	public string ToJSONString() {
		return JsonConvert.SerializeObject(this);
	}

	public void SetFromJSONString(string text) {
		JsonConvert.PopulateObject(text, this, settings);
	}

	/// <summary>
	/// Sets every field back to the value a new object has.
	/// </summary>
	public virtual void Clear() {
		SetFromJSONString(JsonConvert.SerializeObject(Activator.CreateInstance(GetType())));
	}

	public void LoadPlayerPref(string key) {
		playerPrefKey = key;
		Clear();
		if (PlayerPrefs.HasKey(key)) {
			SetFromJSONString(PlayerPrefs.GetString(key));
		}
	}

	public void SavePlayerPref(string key) {
		playerPrefKey = key;
		PlayerPrefs.SetString(key, ToJSONString());
		PlayerPrefs.Save();
	}

	public void ClearJSON() {
		Clear();
	}

	/// <summary>
	/// Clears the fields and deletes the stored copy.
	/// </summary>
	public void ClearComplete() {
		ClearJSON();
		if (playerPrefKey != null) {
			PlayerPrefs.DeleteKey(playerPrefKey);
		}
	}
}
