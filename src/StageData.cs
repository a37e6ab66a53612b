/*
 * Loads one stage's JSON file and answers questions about its levels: names, boss flags, locks,
 * purchases, stars and which level comes next. Load parses the file once for each file name, reads
 * stage-wide settings with defaults, checks level names and loads the saved stage state. Star
 * totals and pass state come from SaveManager, keyed by stageIndex. Setting CurrentLevelIndex
 * pushes the chosen level into LevelData. Lock rules treat boss levels apart from normal ones: a
 * boss needs enough stars from the levels before it.
 */
using Boomlagoon.JSON;
using UnityEngine;

public class StageData : SingletonPersistent<StageData> {
    public TextAsset stageFile;
    public int stageIndex;

    private string loadedStage;
    private JSONObject stage;
	/// <summary>
	/// Parses on first access, or again after stageFile has been swapped for a file with a
	/// different name.
	/// </summary>
	public JSONObject Stage { 
		get { 
			if (!IsLoaded) {
				Load ();
			}

			return stage; 
		}
	}
	public SavedStageData savedData;
	public bool doSaveNow = false;
	[HideInInspector]
	public string clanInternalName = string.Empty;
	[HideInInspector]
	public string clanID = string.Empty;
	[HideInInspector]
	public string wandName = "BasicCherry";
	[HideInInspector]
	public int starUnlockCost = -1;
	[HideInInspector]
	public int firstPurchaseLevel = 5;
	[HideInInspector]
	public bool hasPurchaseLevels = true;

	/// <summary>
	/// Loading is keyed by file name, so a new TextAsset with the same name is treated as already
	/// loaded.
	/// </summary>
	private bool IsLoaded { get { return loadedStage == stageFile.name; } }

    public static readonly string[] bossNames = {
			"I", "II", "III", "IV", "V", "VI", "VII", "VIII", "IX", "X", "XI", "XII", "XIII", "XIV", "XV"
		};
	private string[] levelNames;

	private bool hasBosses = false;

	
	public SavedLevelStars CurrentLevelStars { 
		get { 
			// Looks the stars up through the singleton's stageIndex, not through this object's own
			// field.
			return SingletonPersistent<SaveManager>.Instance.GetLevelStars (SingletonPersistent<StageData>.Instance.stageIndex, currentLevelIndex); 
		} 
	}
	private int currentLevelIndex = 0;
	public int CurrentLevelIndex { 
		get { return currentLevelIndex; } 
		// Also records the index as the last level played and loads that level's JSON into
		// LevelData. It reads the stage field directly, so the stage must already be loaded.
		set { 
			currentLevelIndex = value; 
			savedData.lastLevelIndex = value;

			SingletonPersistent<LevelData>.Instance.LoadFromJSON (stage, currentLevelIndex); 
		} 
	}

	/// <summary>
	/// A negative index marks the current level as one that does not score.
	/// </summary>
	public bool IsScoringLevel { get { return currentLevelIndex >= 0; } }
	private bool introPlayed = false;
	public bool IntroPlayed { get { return introPlayed; } set{ introPlayed = value; } }


    public void Awake() {
        // Only one copy survives scene loads; any later copy destroys itself before touching
        // shared state.
        if (Instance != this)
        {
            Debug.LogWarning("Destroying copy of StageData: " + gameObject.GetHashCode());
            Destroy(gameObject);
            return;
        }

        instance = this;

        
        DontDestroyOnLoad(gameObject);

        Load();
    }

	void OnDestroy(){
		if (SingletonPersistent<StageData>.Instance == this) {
			Debug.LogError("StageData Destroyed");
		}
	}

    public void LoadStageFile(TextAsset stageFileParm)
    {
        stageFile = stageFileParm;
        Load();
    }

    public void Load()
    {
		if (IsLoaded) {
			return;
		}

        stage = JSONObject.Parse (stageFile.text);

        loadedStage = stageFile.name;

		// Each missing stage value falls back to the default after ??. For example, a file without
		// "stageIndex" gives -1, and one without "firstPurchaseLevel" gives 5.
		clanInternalName 	= (LevelData.GetStageValue (stage, "clanInternal", true)			?? "NoClan").Str;
		clanID 				= (LevelData.GetStageValue (stage, "clanID", true)					?? "NoClan").Str;
		stageIndex 			= (LevelData.GetStageValue (stage, "stageIndex", true)				?? -1).Int;
		hasBosses 			= (LevelData.GetStageValue (stage, "hasBosses", true)				?? false).Boolean;
		wandName 			= (LevelData.GetStageValue (stage, "wandName", true)				?? "None").Str;
		starUnlockCost 		= (LevelData.GetStageValue (stage, "starUnlockCost", true)			?? -1).Int;
		firstPurchaseLevel 	= (LevelData.GetStageValue (stage, "firstPurchaseLevel", false)		?? 5).Int;
		hasPurchaseLevels 	= (LevelData.GetStageValue (stage, "hasPurchaseLevels", false)		?? true).Boolean;

		UpdateLevelNames ();

		LoadSavedData ();
    }

	private void LoadSavedData(){
		if (savedData == null) {
			savedData = new SavedStageData ();
		}
		savedData.LoadPlayerPref (stageFile.name);
	}


	void Update(){
		// Lets the inspector flag trigger a save while running in the editor; the flag resets once
		// the save is done.
		if (doSaveNow && Constants.IsInEditor) {
			Save ();
			doSaveNow = false;
		}
	}

	private void UpdateLevelNames(){
		int len = LevelCount;
		levelNames = new string[len];
		// Expected names count normal levels from 1 and give bosses the next entry of bossNames.
		// For levels normal, normal, boss, normal the expected names are "1", "2", "I", "3". Once
		// all 15 boss names are used, further bosses get numbers. A name in the file that differs
		// is kept but logged.
		int normalNameIndex = 1;
		int bossNameIndex = 0;
		
		for (int i = 0; i < len; i++){
			string levelName;
			
			if (IsBossLevel(i) && bossNameIndex < bossNames.Length){
				levelName = bossNames[bossNameIndex];
				bossNameIndex++;
			}
			else {
				levelName = normalNameIndex.ToString();
				normalNameIndex++;
			}
			
			levelNames[i] = (LevelData.GetLevelValue (stage, "name", i, false) ?? "None").Str;
			
			if (levelNames[i] != levelName){
				Debug.LogWarning(string.Format("Level {0} does not have expected level name {1}", levelNames[i], levelName));
			}
		}
	}
	
	public string GetLevelName (int levelIndex){
		// Out-of-range indices, including negative ones, give "None".
		if (levelIndex >= 0 && levelIndex < levelNames.Length){
			return levelNames[levelIndex];
		}

		return "None";
	}

	public void Reset(){
		savedData.ClearComplete ();
    }

	public void ResetToLevel(int level) {
		if (savedData == null) {
			return;
		}
		savedData.ClearJSON ();
		
		// Levels below the given index are written with the value 7 and the rest with 0, for this
		// stage in SaveManager.
		SavedLevelStars noStars = new SavedLevelStars(0);
		SavedLevelStars allStars = new SavedLevelStars (7);

		int levels = LevelCount;
		for (int i = 0; i < levels; i++) {

			if (i < level) {
				SingletonPersistent<SaveManager>.Instance.SetLevelStars(stageIndex, i, allStars);
			} else {
				SingletonPersistent<SaveManager>.Instance.SetLevelStars(stageIndex, i, noStars);
			}

		}
	}

	public void Save(){
		Debug.Log("Saving StageData " + stageFile.name);

		if (savedData != null) {
			savedData.SavePlayerPref(stageFile.name);
		}
	}

	public void VerifyStageEssentials(){
		SaveManager.StageEssentials stageEssentials = SingletonPersistent<SaveManager>.Instance.GetStageEssentials (stageIndex);

		// Logs differences between SaveManager's stored level count and stage name and the values
		// from this file.
		if (stageEssentials.levelCount != LevelCount) {
			Debug.LogError("SaveManager stageEssentials.levelCount should be " + LevelCount + " for stage " + stageIndex);
		}
		if (stageEssentials.stageName != clanInternalName) {
			Debug.LogError("SaveManager stageEssentials.stageName should be " + clanInternalName + " for stage " + stageIndex);
		}
	}
	
	public void VerifyJSONLevels(){
		LevelData levelData = SingletonPersistent<LevelData>.Instance;

		int numLevels = LevelCount;
		for (int i = 0; i < numLevels; i++) {
			// Loads every level in turn so that problems in the file show up. LevelData is left
			// holding the last level, not the current one.
			levelData.LoadFromJSON (stage, i);
		}
	}

	public int GetStarCount(out int starMax){
		int cLevels = LevelCount;
		// Three stars are possible per level, so a 10-level stage gives starMax 30.
		starMax = 3 * cLevels;
		int starCount = 0;
		for (int i = 0; i < cLevels; i++){
			SavedLevelStars starInfo = SingletonPersistent<SaveManager>.Instance.GetLevelStars(stageIndex, i);
			starCount += starInfo.StarsEarned;
		}
		
		return starCount;
	}

	public int GetNextBossLevelIndex (int levelIndex){
		int cLevels = LevelCount;
		// Returns levelIndex itself if it is a boss, or LevelCount if no boss follows.
		for (; levelIndex < cLevels && !IsBossLevel(levelIndex); levelIndex++){
			
		}
		
		return levelIndex;
	}

	public int GetBossUnlockStarsEarned (int startLevelIndex) {
		if (savedData == null) {
			return 0;
		}
		int starLevelIndex = startLevelIndex - 1;
		int starCount = 0;
		// Adds stars backward from the level just before startLevelIndex and stops at the previous
		// boss or at index 0. With normal levels 0 to 3 and a boss at 4, starting at 4 adds levels
		// 3, 2, 1 and 0.
		for (; starLevelIndex >= 0 && !IsBossLevel (starLevelIndex); starLevelIndex--) {
			SavedLevelStars stars = SingletonPersistent<SaveManager>.Instance.GetLevelStars (stageIndex, starLevelIndex);

			starCount += stars.StarsEarned;
		}

		return starCount;
	}

	public int LevelCount { 
		get { 
			if (stage != null) {
				// Every level-count loop in this class depends on the stage having a "levels"
				// array.
				return stage ["levels"].Array.Length;
			}

			return 0;
		} 
	}

	public int NormalLevelsCount {
		get {
			int count = 0;
			int cLevels = LevelCount;
			for (int i = 0; i < cLevels; i++){
				if (!IsBossLevel(i)){
					count++;
				}
			}
			
			return count;
		}
	}

	public int LevelsCompleted (bool countNormal, bool countBoss, bool reportPerfect){
		if (savedData == null) {
			return 0;
		}
		int count = 0;
		int cLevels = LevelCount;
		for (int i = 0; i < cLevels; i++){

			SavedLevelStars starInfo = SingletonPersistent<SaveManager>.Instance.GetLevelStars(stageIndex, i);

			int stars = starInfo.StarsEarned;
			if (stars > 0){

				bool isBoss = IsBossLevel(i);
				// Counts only levels with at least one star. With reportPerfect, only levels with
				// three stars are counted.
				if ((countNormal && !isBoss) || (countBoss && isBoss)){
					
					if (reportPerfect){
						if (stars == 3){
							count++;
						}
					}
					else {
						count++;
					}
				}
			}
		}
		
		return count;
	}

	
	public int GetBossUnlockCost (int levelIndex){
		// A boss without "bossUnlockCost" costs 99 stars.
		return (LevelData.GetLevelValue (stage, "bossUnlockCost", levelIndex, true) ?? 99).Int;
	}


	
	public bool IsLevelLocked (int levelIndex){
		if (savedData == null){
			return true;
		}
		
		// Index 0 and below are never locked once saved data exists.
		if (levelIndex <= 0){
			return false;
		}
		
		if (IsBossLevel(levelIndex)){
			int cost = GetBossUnlockCost (levelIndex);
			int starCount = GetBossUnlockStarsEarned (levelIndex); 
			
			int previousLevel = levelIndex - 1;

			// A boss opens only when the stars since the previous boss reach its cost and the
			// level just before it has been passed.
			return starCount < cost || !SingletonPersistent<SaveManager>.Instance.IsLevelPassed(stageIndex, previousLevel);
		}
		else {
			// A normal level opens when the nearest normal level before it has been passed, so
			// bosses between the two are skipped.
			int normalLevel = NextNormalLevel(levelIndex, -1);

			return !SingletonPersistent<SaveManager>.Instance.IsLevelPassed(stageIndex, normalLevel);
		}

	}

	public bool IsLevelPurchased (int levelIndex){
		// Levels are free when the stage has no purchase levels or the index is below
		// firstPurchaseLevel. Later levels need a single store purchase checked through SIS.
		if (!hasPurchaseLevels || levelIndex < firstPurchaseLevel){
			return true;
		}
		
		return SIS.DBManager.isPurchased ("com.rennoro.shazap.UnlockAllStages");
	}


	public bool IsBossLevel (int levelIndex){
		// Stages without bosses skip the per-level lookup, so every level counts as normal.
		return hasBosses ? (LevelData.GetLevelValue (stage, "isBoss", levelIndex, false) ?? false).Boolean : false;
	}

	public bool LoadNextLevel(){
		if (IsNextLevelAvailable){
			int nextLevel = NextPlayableLevel (currentLevelIndex);
			
			if (nextLevel != -1) {
				CurrentLevelIndex = nextLevel;

				return true;
			}
		}

		return false;
	}

    public int NextNormalLevel(int levelIndex, int direction) {

        // Starts one step away from levelIndex and moves by direction. For example, from 5 with
        // direction -1 it checks 4, 3 and so on down to 0, and gives -1 if none is normal.
        for (int i = levelIndex + direction, cLevels = LevelCount; i >= 0 && i < cLevels; i += direction) {
            if (!IsBossLevel(i)) {
                return i;
            }
        }
        return -1;
    }

	public int NextPlayableLevel (int levelIndex){
		
		// After a boss, play goes to the next normal level without a lock check. After a normal
		// level, the next level is used if it is unlocked. If the next level is a locked boss, the
		// normal level after that boss is tried. Otherwise the result is -1.
		if (IsBossLevel (levelIndex)) {
			return NextNormalLevel (levelIndex, 1);
		} else {
			int nextLevel = levelIndex + 1;
			
			if (!IsLevelLocked (nextLevel)) {
				return nextLevel;
			}

			if (IsBossLevel(nextLevel)){
				nextLevel = NextNormalLevel (nextLevel, 1);
			}

			if (!IsLevelLocked (nextLevel)) {
				return nextLevel;
			}
		}
		
		return -1;
	}
    
	public int FirstIncompleteBossLevel(){
		int cLevels = LevelCount;
		for (int i = 0; i < cLevels; i++){
			
			if (IsBossLevel(i) 
				&& !SingletonPersistent<SaveManager>.Instance.IsLevelPassed(stageIndex, i)){
				return i;
			}
		}
		
		return -1;
	}
	
    public int LastUnlockedLevel()
    {
        int highestIndex = LevelCount - 1;
		int lastUnlockedIndex = highestIndex;
        
        // Searches from the last level down and returns the highest index that is not locked.
        for (; lastUnlockedIndex >= 0; lastUnlockedIndex--) {
            if (!IsLevelLocked(lastUnlockedIndex)) {
                // If level at index is not locked, return index
                return lastUnlockedIndex;
            }
        }
        
		if (savedData == null) {
			return lastUnlockedIndex - 1;
		}
        // If boss is reached and all boss levels preceding are finished, send player to first non-finished boss level
		int nextNormalLevel = NextNormalLevel (highestIndex, -1);

		if (SingletonPersistent<SaveManager>.Instance.IsLevelPassed(stageIndex, nextNormalLevel)) {
			lastUnlockedIndex = FirstIncompleteBossLevel ();
		}
        
        return lastUnlockedIndex;
    }

    public bool IsNextLevelAvailable {
		get {
			// The last level never has a next one. A boss always allows moving on, while a normal
			// level must be passed first.
			if (currentLevelIndex >= LevelCount - 1){
				return false;
			}

			if (IsBossLevel (currentLevelIndex)){
				return true;
			}

			return SingletonPersistent<SaveManager>.Instance.IsLevelPassed(stageIndex, currentLevelIndex);
		}
    }

	public string CurrentWand {
		get {
			return wandName;
		}
	}
}
