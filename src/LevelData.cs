using Boomlagoon.JSON;
using UnityEngine;

/// <summary>
/// Reads values of a stage's JSON and keeps the level being played.
/// </summary>
public class LevelData : SingletonPersistent<LevelData> {
	private JSONObject level;
	private int levelIndex = -1;

	public static JSONValue GetStageValue(JSONObject stage, string key, bool warnIfMissing) {
		JSONValue value = stage[key];
		if (value == null && warnIfMissing) {
			Debug.LogWarning("Stage has no value " + key);
		}
		return value;
	}

	public static JSONValue GetLevelValue(JSONObject stage, string key, int levelIndex, bool warnIfMissing) {
		JSONObject levelObj = GetLevel(stage, levelIndex);
		JSONValue value = levelObj != null ? levelObj[key] : null;
		if (value == null && warnIfMissing) {
			Debug.LogWarning("Level " + levelIndex + " has no value " + key);
		}
		return value;
	}

	/// <summary>
	/// The level object at levelIndex, or null when missing or not an object.
	/// </summary>
	private static JSONObject GetLevel(JSONObject stage, int levelIndex) {
		JSONValue levels = stage != null ? stage["levels"] : null;
		if (levels == null || levels.Array == null || levelIndex < 0 || levelIndex >= levels.Array.Length) {
			return null;
		}
		return levels.Array[levelIndex].Obj;
	}

	public void LoadFromJSON(JSONObject stage, int levelIndex) {
		JSONObject levelObj = GetLevel(stage, levelIndex);
		if (levelObj == null) {
			Debug.LogError("Level " + levelIndex + " is missing or malformed");
			return;
		}
		level = levelObj;
		this.levelIndex = levelIndex;
	}
}
