using System;

/// <summary>
/// Saved state of one stage.
/// </summary>
[Serializable]
public class SavedStageData : SavedData {
	public int lastLevelIndex = 0;
}
