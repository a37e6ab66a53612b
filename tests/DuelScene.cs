using System.Linq;
using UnityEngine;

/// Builds a Fight scene's objects in code as the scene holds them, with placeholder art: one sprite
/// collection, and animated sprites whose clips (1 s, played once; Idle loops) carry the names the scripts ask for.
public static class DuelScene {
	public static tk2dSpriteCollectionData Sprites;
	public static GameObject Magic, MonoMagic;

	public static GameObject Obj(string name, Transform parent = null, float x = 0f) {
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, 0f, 0f);
		return go;
	}

	public static GameObject Clips(GameObject go, params string[] clips) {
		tk2dAnimatedSprite s = go.AddComponent<tk2dAnimatedSprite>();
		s.Collection = Sprites;
		s.clips = clips.Select(c => new tk2dSpriteAnimationClip { name = c, frameCount = 10, fps = 10f,
			wrapMode = c == "Idle" ? tk2dSpriteAnimationClip.WrapMode.Loop : tk2dSpriteAnimationClip.WrapMode.Once }).ToArray();
		return go;
	}

	public static GameObject Anim(string name, params string[] clips) {
		return Clips(Host.NewPrefab(name), clips);
	}

	public static T Sprite<T>(string name, Transform parent) where T : tk2dSprite {
		T s = Obj(name, parent).AddComponent<T>();
		s.Collection = Sprites;
		return s;
	}

	/// GameManager, the sprite collection, the two effect sprite prefabs and ShootMagicController
	/// with BonusEffects and a Fire prefab.
	public static void Managers() {
		Obj("GameManager").AddComponent<GameManager>();
		Sprites = Obj("Sprites").AddComponent<tk2dSpriteCollectionData>();
		Sprites.spriteDefinitions = new[] { "Gem", "Coin", "Heart", "FireCore" }.Select(n => new tk2dSpriteDefinition { name = n,
			uvs = new[] { Vector2.zero, Vector2.right, Vector2.up, Vector2.one }, texelSize = new Vector2(0.1f, 0.1f), boundsSize = Vector3.one }).ToArray();
		Magic = Anim("MagicSprite", "FlameletC", "LifeLeafA", "ElectricB", "IceA", "IceShieldC");
		MonoMagic = Anim("MonoMagicSprite", "QuickBeamA", "ExplodeLineA", "RevealA", "UnrevealA");

		GameObject go = Obj("ShootMagic");
		ShootMagicController shooter = go.AddComponent<ShootMagicController>();
		shooter.bonusEffects = go.AddComponent<BonusEffects>();
		shooter.bonusEffects.magicSpritePrefab = Magic;
		shooter.bonusEffects.monoMagicSpritePrefab = MonoMagic;
		shooter.firePrefab = Host.NewPrefab("Fire");
		Fire fire = shooter.firePrefab.AddComponent<Fire>();
		fire.spriteCollectionData = Sprites;
		fire.flameletSpritePrefab = Anim("Flamelet");
	}

	static SpellGemButton Gem(GameObject go) {
		go.AddComponent<tk2dSprite>().Collection = Sprites;
		go.AddComponent<BoxCollider>();
		return go.AddComponent<SpellGemButton>();
	}

	/// A duelist: its body (CharBase, clips named as the actions, a magic source, bones), DuelCharacter
	/// with gem and shield prefabs and its own gems (colours Red, Green, ...), and DuelCharacterAI unless player-controlled.
	public static DuelCharacter Character(FightSide side, float x, bool player, int gems) {
		GameObject go = Clips(Obj(side + "Char", null, x), "Idle", "Cast", "Revive", "Hit", "Win", "Defeat");
		CharBase body = go.AddComponent<CharBase>();
		body.magicSource = Obj("MagicSource", go.transform, -x / 5f).transform;
		body.bones = new[] { go.transform, body.magicSource };
		DuelCharacter duelist = go.AddComponent<DuelCharacter>();
		duelist.character = body;
		duelist.side = side;
		duelist.isPlayerControlled = player;
		duelist.spellGemButtonPrefab = Gem(Host.NewPrefab("GemPrefab")).gameObject;
		duelist.shieldPrefab = Host.NewPrefab("Shield");
		duelist.shieldPrefab.AddComponent<IceShield>().spritePrefab = Magic;
		duelist.buttons = Enumerable.Range(0, gems).Select(i => Gem(Obj("Gem" + i, null, x))).ToArray();
		for (int i = 0; i < gems; i++) {
			duelist.buttons[i].MagicColor = (MagicColor)i;
		}
		if (!player) {
			go.AddComponent<DuelCharacterAI>();
		}
		return duelist;
	}

	/// The beam: left/middle/right (each with a Flare; the middle's with FlareBrightnessNoise, plus
	/// sparks and sideSparks), other, a critical strike sprite, splash, energy ball and side light prefabs.
	public static EnergyBeam Beam(CharBase left, CharBase right, bool doLights) {
		GameObject go = Obj("EnergyBeam");
		foreach (string part in new[] { "left", "middle", "right" }) {
			Obj("Flare", Obj(part, go.transform).transform).AddComponent<LensFlare>().brightness = 1f;
		}
		Obj("other", go.transform);
		Transform middle = go.transform.Find("middle");
		middle.Find("Flare").gameObject.AddComponent<FlareBrightnessNoise>();
		ParticleSystem sparks = Obj("sparks", middle).AddComponent<ParticleSystem>();
		ParticleSystem.EmissionModule emission = sparks.emission;
		emission.rate = new ParticleSystem.MinMaxCurve(10f);
		sparks.startSpeed = 2f;
		Obj("sideSparks", middle).AddComponent<ParticleSystem>();

		EnergyBeam beam = go.AddComponent<EnergyBeam>();
		beam.leftChar = left;
		beam.rightChar = right;
		beam.splashSpritePrefab = Anim("Splash");
		beam.criticalStrikeSprite = Sprite<tk2dSprite>("CriticalStrike", go.transform);
		GameObject ballPrefab = Host.NewPrefab("EnergyBall");
		EnergyBall ball = ballPrefab.AddComponent<EnergyBall>();
		ball.centerSprite = Sprite<tk2dSprite>("center", ballPrefab.transform);
		ball.glowSprite = Sprite<tk2dSprite>("glow", ballPrefab.transform);
		ball.crossFlareHorizontalSprite = Sprite<tk2dSprite>("flareH", ballPrefab.transform);
		ball.crossFlareVerticalSprite = Sprite<tk2dSprite>("flareV", ballPrefab.transform);
		beam.energyBallPrefab = ballPrefab;
		beam.doLights = doLights;
		if (doLights) {
			Obj("Lights").AddComponent<LightManager>();
			beam.sideLightPrefab = Host.NewPrefab("SideLight");
			beam.sideLightPrefab.AddComponent<Light>();
		}
		return beam;
	}

	/// A whole Fight scene in the example's order: managers, two duelists (10 units apart each side), the beam and the fight manager.
	public static MagicFightManager Fight(bool leftPlayer, bool rightPlayer, int leftGems, int rightGems) {
		Managers();
		DuelCharacter left = Character(FightSide.Left, -10f, leftPlayer, leftGems);
		DuelCharacter right = Character(FightSide.Right, 10f, rightPlayer, rightGems);
		EnergyBeam beam = Beam(left.character, right.character, false);
		MagicFightManager fight = Obj("FightManager").AddComponent<MagicFightManager>();
		fight.energyBeam = beam;
		return fight;
	}

	public static DuelCharacter Duelist(FightSide side) {
		return Object.FindObjectsOfType(typeof(DuelCharacter)).Cast<DuelCharacter>().First(c => c.side == side);
	}

	/// Live effect sprites: copies of a prefab that has this clip.
	public static int WithClip(string clip) {
		return Object.FindObjectsOfType(typeof(tk2dAnimatedSprite)).Cast<tk2dAnimatedSprite>().Count(s => s.GetClipIdByName(clip) >= 0);
	}
}
