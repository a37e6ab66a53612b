/*
 * Tests StageData on the Stage1 file beside the test binaries: level counts and names, lock rules
 * for normal and boss levels, star totals, purchases and saving. MakeStageData sets the file while
 * the object is inactive so it is in place before Awake. Stars writes one level's star mask for
 * stage 0 through SaveManager, and the tests combine the two, then query locks and next playable
 * levels.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// Stage progress on the shipped stage file, and the lock, star and purchase rules under it.
public class MenuStageTests : EngineTest {
	public static TextAsset StageFile(string name) {
		// Reads Stages/<name>.json next to the test assembly; the asset is named after the stage.
		return new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Stages", name + ".json"))) { name = name };
	}

	/// StageData as a scene holds it: its file set before Awake.
	public static StageData MakeStageData(string name) {
		GameObject go = new GameObject("StageData");
		go.SetActive(false);
		StageData stageData = go.AddComponent<StageData>();
		stageData.stageFile = StageFile(name);
		go.SetActive(true);
		return stageData;
	}

	static void Stars(int level, int bits) {
		// Stage index 0 is fixed; bits is the raw star mask for the level.
		SingletonPersistent<SaveManager>.Instance.SetLevelStars(0, level, new SavedLevelStars(bits));
	}

	[Fact]
	public void StageProgressOnShippedFile() {
		StageData stage = MakeStageData("Stage1");
		Assert.Equal("Forest", stage.clanInternalName);
		Assert.Equal(8, stage.LevelCount);
		Assert.Equal(6, stage.NormalLevelsCount);
		Assert.Equal("II", stage.GetLevelName(7));
		Assert.True(stage.IsLevelLocked(1));
		Assert.Equal(0, stage.LastUnlockedLevel());

		// Levels 0 to 2 done give 9 of 24 stars: 3 on each of 3 levels, out of 8 × 3.
		stage.ResetToLevel(3);
		int starMax;
		Assert.Equal(9, stage.GetStarCount(out starMax));
		Assert.Equal(24, starMax);
		Assert.Equal(3, stage.LevelsCompleted(true, false, true));
		Assert.False(stage.IsLevelLocked(3));
		Assert.Equal(3, stage.NextPlayableLevel(2));
		Assert.Equal(4, stage.LastUnlockedLevel());

		stage.CurrentLevelIndex = 4;
		stage.Save();
		Assert.Contains("\"lastLevelIndex\":4", PlayerPrefs.GetString("Stage1"));
		Assert.True(stage.IsLevelPurchased(4));
		Assert.False(stage.IsLevelPurchased(5));
	}

	[Fact]
	public void BossNeedsRunStarsAndLevelBeforeItWhileNormalLevelsSkipIt() {
		StageData stage = MakeStageData("Stage1");
		// With nothing played there is no next playable level after 0.
		Assert.Equal(-1, stage.NextPlayableLevel(0));
		// Full masks on levels 0 and 1 earn 6 stars toward boss 3, but it stays locked while level
		// 2 is unplayed, and level 2 is next after 1.
		Stars(0, 7);
		Stars(1, 7);
		Assert.Equal(6, stage.GetBossUnlockStarsEarned(3));
		Assert.True(stage.IsLevelLocked(3));
		Assert.Equal(2, stage.NextPlayableLevel(1));

		// Mask 8 on level 2 unlocks neither the boss nor level 4.
		Stars(2, 8);
		Assert.True(stage.IsLevelLocked(3));
		Assert.True(stage.IsLevelLocked(4));

		// With mask 1 on levels 0 and 2, level 4 opens past the still locked boss and is next
		// after 2.
		Stars(0, 1);
		Stars(2, 1);
		Assert.True(stage.IsLevelLocked(3));
		Assert.False(stage.IsLevelLocked(4));
		Assert.Equal(4, stage.NextPlayableLevel(2));

		// Setting level 0 to mask 6 opens boss 3, which becomes next after 2.
		Stars(0, 6);
		Assert.False(stage.IsLevelLocked(3));
		Assert.Equal(3, stage.NextPlayableLevel(2));
		Assert.Equal(4, stage.NextPlayableLevel(3));
	}

	[Fact]
	public void BossCostCountsOnlyItsOwnRun() {
		StageData stage = MakeStageData("Stage1");
		stage.ResetToLevel(7);
		Stars(4, 1);
		// After the reset with mask 1 on level 4, the boss costs 7 and its run has earned 7, so it
		// opens; mask 2 on level 5 locks it and 6 becomes the last unlocked.
		Assert.Equal(7, stage.GetBossUnlockCost(7));
		Assert.Equal(7, stage.GetBossUnlockStarsEarned(7));
		Assert.False(stage.IsLevelLocked(7));
		Assert.Equal(7, stage.LastUnlockedLevel());
		Stars(5, 2);
		Assert.True(stage.IsLevelLocked(7));
		Assert.Equal(6, stage.LastUnlockedLevel());
	}

	// A stage file without "stageIndex" falls back to -1: ResetToLevel saves no stars for it.
	[Fact]
	public void StageWithoutIndexResetsWithoutStars() {
		StageData stage = MakeStageData("Stage1");
		// The replace needs the exact text "stageIndex": 0, in the shipped file; if it finds
		// nothing the file keeps its index.
		stage.LoadStageFile(new TextAsset(StageFile("Stage1").text.Replace("\"stageIndex\": 0,", "")) { name = "NoIndex" });
		stage.ResetToLevel(3);
		Assert.Equal(-1, stage.stageIndex);
		Assert.Equal(0, stage.LevelsCompleted(true, false, true));
	}
}
