using System;

/// Saved state of one stage.
[Serializable]
public class SavedStageData : SavedData {
	public int lastLevelIndex = 0;
}
