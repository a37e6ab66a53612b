/*
 * Checks the JSON-backed data classes and their storage in PlayerPrefs: TestJSON's own round trip,
 * lenient parsing of an upgrade file, and stage and player data surviving a save and a fresh load.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// Saved data: JSON round trips and PlayerPrefs.
public class MenuSaveTests : EngineTest {
	[Fact]
	public void TestJSONRoundTripKeepsEveryEntry() {
		TestJSON test = new GameObject("TestJSON").AddComponent<TestJSON>();
		Run(0.02f);
		Assert.Equal(new[] { 6, 7, 1, 20, 1, 1 }, test.bar.junkerList.Select(j => j.yum));
		Assert.Equal(5, test.bar.junkerDict["four"].yum);
		TestJSON.Foo copy = new TestJSON.Foo();
		// This extra entry is dropped: loading replaces the list, leaving the two saved entries.
		copy.junkerList.Add(new TestJSON.Junker());
		copy.SetFromJSONString(test.foo.ToJSONString());
		Assert.Equal(new[] { 2, 3 }, copy.junkerList.Select(j => j.yum));
		Assert.Equal(1, copy.junkerDict["b"].yum);
	}

	[Fact]
	public void UpgradeFileFromJSON() {
		UpgradeFileData upgrades = new UpgradeFileData();
		// The parser accepts unquoted keys, single quotes, // comments and trailing commas.
		upgrades.SetFromJSONString("{ wands: [ { name: 'BasicCherry', // tiers\n"
			+ "fire: { levels: [ {}, {}, {}, { coins: 40, time: 2.5 } ] }, ice: { levels: [ {}, {}, {}, {} ] },"
			+ "electric: { levels: [ {}, {}, {} ] }, life: { levels: [ {}, {}, {}, ] }, } ] }");
		// The four tracks have 4, 4, 3 and 3 levels, 14 in all, and the expected total is 10;
		// empty level objects still count as levels.
		Assert.Equal(10, upgrades.wands[0].GetUpgradeMaxTotal());
		Assert.Equal(40, upgrades.wands[0].fire.levels[3].coins);
		upgrades.Clear();
		Assert.Empty(upgrades.wands);
	}

	[Fact]
	public void StageAndPlayerDataKeptInPlayerPrefs() {
		StageData stage = MenuStageTests.MakeStageData("Stage1");
		stage.CurrentLevelIndex = 5;
		stage.Save();
		// Each stage saves under its own name, so Stage2 has no saved index while Stage1 gets its
		// 5 back.
		stage.LoadStageFile(MenuStageTests.StageFile("Stage2"));
		Assert.Equal(0, stage.savedData.lastLevelIndex);
		stage.LoadStageFile(MenuStageTests.StageFile("Stage1"));
		Assert.Equal(5, stage.savedData.lastLevelIndex);
		stage.Reset();
		Assert.False(PlayerPrefs.HasKey("Stage1"));
		Assert.Equal(0, stage.savedData.lastLevelIndex);

		PlayerData player = SingletonPersistent<PlayerData>.Instance;
		Assert.False(player.IsValidAge);
		player.SavedData.age = 30;
		player.Save();
		// Destroy finishes after the frame, so Run lets it complete; the next Instance loads age
		// 30 from PlayerPrefs.
		Object.Destroy(player.gameObject);
		Run(0.02f);
		Assert.True(SingletonPersistent<PlayerData>.Instance.IsValidAge);
	}
}
