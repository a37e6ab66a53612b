// The start: does the engine's part - builds the scenes in code with placeholder art, runs frames, prints what happened.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

static class Program {
	/// <summary>
	/// The step passed to every Host.Frame call; the cast times and the fight length printed below
	/// come from Time.time read around these calls.
	/// </summary>
	const float dt = 0.02f;
	/// <summary>
	/// The one sprite collection, shared by every animated sprite Clips builds, the gem sprites and
	/// the Fire; its single definition is named FireCore, the name Fire.coreSpriteName defaults to.
	/// </summary>
	static tk2dSpriteCollectionData sprites;
	/// <summary>
	/// Set while StageMenu builds its scene and pressed by Main afterwards, so the menu must have
	/// been built before Main reaches the press.
	/// </summary>
	static UIStageButton firstButton;

	static void Main() {
		// A fresh engine, its Random seeded: every run plays the same fight.
		Host.Reset();
		sprites = Host.NewPrefab("Sprites").AddComponent<tk2dSpriteCollectionData>();
		sprites.spriteDefinitions = new[] { new tk2dSpriteDefinition { name = "FireCore", boundsSize = Vector3.one,
			uvs = new[] { Vector2.zero, Vector2.right, Vector2.up, Vector2.one }, texelSize = new Vector2(0.1f, 0.1f) } };

		// The persistent StageData, its stage file set before it wakes as a scene's inspector would; the other
		// persistent managers (SaveManager, PlayerData, MusicManager, Constants, Performance, LevelData) make themselves on first use.
		GameObject data = new GameObject("StageData");
		// Added while the object is inactive, so StageData's Awake waits for the reactivation
		// below and finds stageFile already set; on an active object Awake would run before the
		// assignment.
		data.SetActive(false);
		data.AddComponent<StageData>().stageFile = Stage("Stage1");
		data.SetActive(true);

		// Each scene name maps to a builder that makes the scene's objects in code; LevelMenu
		// builds nothing, as Main only waits for it and then reads the persistent StageData.
		Host.RegisterScene("StageMenu", StageMenu);
		Host.RegisterScene("LevelMenu", () => { });
		Host.RegisterScene("Fight", Fight);

		// Frame 1 starts the menu, frame 2 SaveManager, which then sets up the pages.
		SceneManager.LoadScene("StageMenu");
		Host.Frame(dt);
		Host.Frame(dt);
		Console.WriteLine("Stage menu: " + Object.FindObjectsOfType(typeof(UIToggle)).Length + " page dots, page " + Object.FindObjectsOfType(typeof(UISnapPageContents)).Cast<UISnapPageContents>().First().Page + " shown");
		// Sorted by name so Stage1 prints before Stage2, whatever order the search returns them
		// in.
		foreach (UIStageButton b in Object.FindObjectsOfType(typeof(UIStageButton)).Cast<UIStageButton>().OrderBy(b => b.name)) {
			Console.WriteLine("Stage button " + b.name + ": " + (b.lockObject.activeSelf ? "locked" : "open") + (b.highlightObject.activeSelf ? ", highlighted" : ""));
		}
		Console.WriteLine("Pressing " + firstButton.name);
		// The press is called directly on the manager, and the loop steps frames until the scene
		// change to LevelMenu has taken effect.
		Singleton<StageMenuManager>.Instance.StageButtonPressed(firstButton);
		while (Host.ActiveScene != "LevelMenu") {
			Host.Frame(dt);
		}

		// StageData lives across scene loads, so these values are whatever the menu left in it.
		StageData stage = SingletonPersistent<StageData>.Instance;
		Console.WriteLine("Scene " + Host.ActiveScene + ": stage " + stage.clanInternalName + ", " + stage.LevelCount + " levels");
		for (int i = 0; i < stage.LevelCount; i++) {
			Console.WriteLine("  level " + stage.GetLevelName(i) + (stage.IsBossLevel(i) ? " (boss)" : "") + (stage.IsLevelLocked(i) ? " locked" : " open"));
		}

		// As with the menu, one frame builds the fight and starts its objects, so
		// MagicFightManager.Start has paired the duelists and set IsFighting before the loop reads
		// it.
		SceneManager.LoadScene("Fight");
		Host.Frame(dt);
		MagicFightManager fight = Singleton<MagicFightManager>.Instance;
		DuelCharacter[] duelists = Object.FindObjectsOfType(typeof(DuelCharacter)).Cast<DuelCharacter>().ToArray();
		float start = Time.time;
		while (fight.IsFighting) {
			// Each gem's charged state is taken before the frame and compared after it; a gem
			// charged before and empty after was used during that frame, printed as a cast with
			// the beam param that frame left.
			bool[][] charged = duelists.Select(c => c.buttons.Select(g => g.IsCharged).ToArray()).ToArray();
			Host.Frame(dt);
			for (int c = 0; c < duelists.Length; c++) {
				for (int g = 0; g < charged[c].Length; g++) {
					if (charged[c][g] && !duelists[c].buttons[g].IsCharged) {
						Console.WriteLine(string.Format("{0,6:0.00} s  {1} casts {2}; beam param {3:0.00}", Time.time - start, duelists[c].side, duelists[c].buttons[g].MagicColor, fight.EnergyBeam.param));
					}
				}
			}
		}
		// param is the left side's share of the beam and left attacks push it up, so above 0.5
		// means the left won; with paramLimit 0.05 the fight stops at 0.95 or 0.05.
		Console.WriteLine("Winner: " + (fight.EnergyBeam.param > 0.5f ? FightSide.Left : FightSide.Right) + " side, after " + (Time.time - start).ToString("0.00") + " s");
	}

	static TextAsset Stage(string name) {
		// Reads Stages/<name>.json beside the executable; File.ReadAllText throws if it is
		// missing. The asset is named after the stage.
		return new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Stages", name + ".json"))) { name = name };
	}

	/// <summary>
	/// Only the local x is set; with no parent the object sits at the scene root.
	/// </summary>
	static GameObject Obj(string name, Transform parent = null, float x = 0f) {
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, 0f, 0f);
		return go;
	}

	/// <summary>
	/// Every clip has 10 frames at 20 fps, so a one-shot clip ends after 0.5 s and CharBase returns
	/// to Idle; only a clip named Idle loops, and a call with no names leaves an empty clip list.
	/// </summary>
	static GameObject Clips(GameObject go, params string[] clips) {
		tk2dAnimatedSprite s = go.AddComponent<tk2dAnimatedSprite>();
		s.Collection = sprites;
		s.clips = clips.Select(c => new tk2dSpriteAnimationClip { name = c, frameCount = 10, fps = 20f,
			wrapMode = c == "Idle" ? tk2dSpriteAnimationClip.WrapMode.Loop : tk2dSpriteAnimationClip.WrapMode.Once }).ToArray();
		return go;
	}

	// The stage chooser: two stage buttons, one a page of the grid in a snapping scroll view, page dots and the dimmer.
	static void StageMenu() {
		StageMenuManager manager = Obj("StageMenu").AddComponent<StageMenuManager>();
		GameObject view = Obj("ScrollView");
		view.AddComponent<UIScrollView>();
		manager.pageGrid = Obj("PageGrid", view.transform).AddComponent<UIGrid>();
		view.AddComponent<UISnapPageContents>().grid = manager.pageGrid;
		for (int i = 1; i <= 2; i++) {
			// Each button sits in its own page under the grid, pages 1024 apart: Page1 at x 0,
			// Page2 at x 1024.
			UIStageButton button = Obj("Stage" + i, Obj("Page" + i, manager.pageGrid.transform, 1024f * (i - 1)).transform).AddComponent<UIStageButton>();
			button.stageFile = Stage("Stage" + i);
			button.highlightObject = Obj("Highlight", button.transform);
			button.lockObject = Obj("Lock", button.transform);
			if (i == 1) {
				firstButton = button;
			}
		}
		manager.pageDotParent = Obj("PageDots").transform;
		manager.pageDotPrefab = Host.NewPrefab("PageDot");
		// Group 1 puts every dot made from this prefab into one NGUI toggle group.
		manager.pageDotPrefab.AddComponent<UIToggle>().group = 1;
		Obj("Dimmer").AddComponent<UIDimmer>().panel = Obj("DimmerPanel");
	}

	// The duel: GameManager, the shot effects, two AI duelists (the right one copies the left one's gems), the beam and the fight manager.
	static void Fight() {
		Obj("GameManager").AddComponent<GameManager>();
		// One prefab with the clip names the shot effects play; BonusEffects and IceShield both
		// spawn it.
		GameObject magic = Clips(Host.NewPrefab("MagicSprite"), "FlameletC", "LifeLeafA", "ElectricB", "IceA", "IceShieldC");
		GameObject shoot = Obj("ShootMagic");
		ShootMagicController shooter = shoot.AddComponent<ShootMagicController>();
		shooter.bonusEffects = shoot.AddComponent<BonusEffects>();
		shooter.bonusEffects.magicSpritePrefab = magic;
		shooter.bonusEffects.monoMagicSpritePrefab = Clips(Host.NewPrefab("MonoMagicSprite"), "QuickBeamA", "ExplodeLineA");
		shooter.firePrefab = Host.NewPrefab("Fire");
		Fire fire = shooter.firePrefab.AddComponent<Fire>();
		fire.spriteCollectionData = sprites;
		fire.flameletSpritePrefab = Clips(Host.NewPrefab("Flamelet"));

		GameObject gem = Host.NewPrefab("SpellGem");
		gem.AddComponent<tk2dSprite>().Collection = sprites;
		// 2.75 s: a gem never fills in the frame its AI looks at it, so every cast shows as a charged gem emptied.
		gem.AddComponent<SpellGemButton>().chargeDuration = 2.75f;
		GameObject shield = Host.NewPrefab("IceShield");
		shield.AddComponent<IceShield>().spritePrefab = magic;

		DuelCharacter[] duelists = new DuelCharacter[2];
		for (int i = 0; i < 2; i++) {
			// The names come out as LeftWizard and RightWizard, at x -100 and 100; each magic
			// source is 20 units toward the middle.
			GameObject go = Clips(Obj((FightSide)i + "Wizard", null, i == 0 ? -100f : 100f), "Idle", "Cast", "Revive", "Hit", "Win", "Defeat");
			CharBase body = go.AddComponent<CharBase>();
			body.magicSource = Obj("MagicSource", go.transform, i == 0 ? 20f : -20f).transform;
			// A single bone, the wizard itself, so GetRandomBone always returns the wizard's own
			// transform.
			body.bones = new[] { go.transform };
			DuelCharacter duelist = duelists[i] = go.AddComponent<DuelCharacter>();
			duelist.character = body;
			duelist.side = (FightSide)i;
			duelist.spellGemButtonPrefab = gem;
			duelist.shieldPrefab = shield;
			go.AddComponent<DuelCharacterAI>();
		}
		duelists[0].magicChargeMultiplier = 1.5f;	// the stronger wizard, for a short fight
		// Only the left gets gems, stacked at y -40, -60, -80 and -100; the right's empty list
		// makes MagicFightManager copy these when it starts the right after the left.
		duelists[0].buttons = new[] { MagicColor.Red, MagicColor.Green, MagicColor.Yellow, MagicColor.Blue }.Select((color, i) => {
			SpellGemButton button = Object.Instantiate(gem, new Vector3(-100f, -40f - 20f * i, 0f), Quaternion.identity).GetComponent<SpellGemButton>();
			button.MagicColor = color;
			return button;
		}).ToArray();

		GameObject beamGO = Obj("EnergyBeam");
		// Each beam part gets its own Flare child; only the middle's flare flickers, and only the
		// middle gets the two spark systems.
		foreach (string part in new[] { "left", "middle", "right" }) {
			Obj("Flare", Obj(part, beamGO.transform).transform).AddComponent<LensFlare>();
		}
		Obj("other", beamGO.transform);
		Transform middle = beamGO.transform.Find("middle");
		middle.Find("Flare").gameObject.AddComponent<FlareBrightnessNoise>();
		Obj("sparks", middle).AddComponent<ParticleSystem>();
		Obj("sideSparks", middle).AddComponent<ParticleSystem>();
		EnergyBeam beam = beamGO.AddComponent<EnergyBeam>();
		beam.leftChar = duelists[0].character;
		beam.rightChar = duelists[1].character;
		beam.splashSpritePrefab = Clips(Host.NewPrefab("Splash"));
		beam.criticalStrikeSprite = Obj("CriticalStrike", beamGO.transform).AddComponent<tk2dSprite>();
		// The manager's Start finds both duelists, hands each this beam and starts the fight.
		Obj("FightManager").AddComponent<MagicFightManager>().energyBeam = beam;
	}
}
