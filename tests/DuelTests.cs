/*
 * Drives whole scenes built by DuelScene and checks the duel, the energy beam, bonus effects, a
 * drop bonus and a fire shot through their public state. Time moves with Run, or with RunUntil,
 * which steps Host.Frame in 0.02 s frames. Most asserts come right after a call or after a fixed
 * stretch of time, so the durations below are part of what is tested. Effect sprites are counted
 * with WithClip, taken as the difference from a count made just before the call under test.
 */
using System;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static DuelScene;

public class DuelTests : EngineTest {
	/// <summary>
	/// done is checked before each frame, so no frame runs if it already holds; 20 s allows about
	/// 1000 frames. It does not say which way it stopped, so callers assert the condition
	/// afterwards.
	/// </summary>
	static void RunUntil(Func<bool> done, float maxSeconds) {
		for (float t = 0f; t < maxSeconds && !done(); t += 0.02f) {
			Host.Frame(0.02f);
		}
	}

	/// <summary>
	/// Assigning the delegate replaces any earlier handler. The returned reader gives null until a
	/// clip completes after this call, so clips that finished earlier are never seen.
	/// </summary>
	static Func<string> LastClipDone(DuelCharacter duelist) {
		string done = null;
		duelist.GetComponent<tk2dAnimatedSprite>().animationCompleteDelegate = (s, id) => done = s.clips[id].name;
		return () => done;
	}

	// The AI casts its copied gems, a tap casts the player's gem, attacks push the beam, one Win and one Defeat.
	[Fact]
	public void Duel_AiAndTappedGemsPushBeam_UntilOneWinsOneIsDefeated() {
		MagicFightManager fight = Fight(true, false, 2, 0);
		DuelCharacter player = Duelist(FightSide.Left), ai = Duelist(FightSide.Right);
		// With a 0.5 s charge, the 0.1 s and 0.5 s runs below (0.6 s in all) let the gem charge
		// before it is tapped.
		foreach (SpellGemButton gem in player.buttons) {
			gem.chargeDuration = 0.5f;
		}
		Run(0.1f);
		Assert.True(fight.IsFighting);
		// The right side was built with no gems of its own, so both buttons checked here appear
		// during the first 0.1 s of running.
		Assert.Equal(2, ai.buttons.Length);
		Assert.Equal(MagicColor.Green, ai.buttons[1].MagicColor);

		Run(0.5f);
		SpellGemButton tapped = player.buttons[1];
		float param = fight.EnergyBeam.param;
		// The tap is raised directly with the gem as the picked object, and the beam is read with
		// no frame in between, so the push happens inside the tap handling.
		EasyTouch.RaiseSimpleTap(new Gesture { pickObject = tapped.gameObject });
		Assert.Equal(param + fight.paramPerCharge, fight.EnergyBeam.param, 4);
		Assert.False(tapped.IsCharged);
		Assert.Equal(MagicColor.Green, player.MagicColorId);

		// The asserts below fail if the fight has not ended within these 20 s.
		RunUntil(() => !fight.IsFighting, 20f);
		Assert.False(fight.IsFighting);
		Assert.Equal(fight.paramLimit, fight.EnergyBeam.param);
		// The hooks go on after the fight ends, so only the end clips are caught; 1.1 s covers one
		// clip of 10 frames at 10 fps played once, as DuelScene builds them.
		Func<string> playerDone = LastClipDone(player), aiDone = LastClipDone(ai);
		Run(1.1f);
		Assert.Equal("Defeat", playerDone());
		Assert.Equal("Win", aiDone());
	}

	// The beam between two characters: meshes, block orb (stacked, permanent through the toggles), critical strike, sparks burst, speed, lights, toggles.
	[Fact]
	public void EnergyBeam_On_BuildsMeshes_BlocksMarksBurstsLightsAndToggles() {
		Managers();
		DuelCharacter left = Character(FightSide.Left, -10f, true, 0), right = Character(FightSide.Right, 10f, true, 0);
		EnergyBeam beam = Beam(left.character, right.character, true);
		beam.SetActive(true);
		beam.LeftColor = Color.red;
		beam.RightColor = Color.blue;
		beam.BurstSparks();
		beam.PlaySpeed = 2f;
		beam.AddShot(FightSide.Left, 1f);
		Run(0.1f);
		Transform other = beam.transform.Find("other");
		Assert.Equal(2 * beam.LeftCount, other.Find("LeftCoreMesh").GetComponent<MeshFilter>().sharedMesh.vertices.Length);
		Assert.Equal(2 * beam.RightGlowCount, other.Find("RightGlowMesh").GetComponent<MeshFilter>().sharedMesh.vertices.Length);
		Assert.InRange(beam.Middle.position.x, -3f, 3f);
		ParticleSystem sparks = beam.Middle.Find("sparks").GetComponent<ParticleSystem>();
		// DuelScene set a sparks rate of 10, so a value in this range shows that BurstSparks
		// raised it.
		Assert.InRange(sparks.emission.rate.constantMax, 15f, 150f);
		Assert.Equal(2f, sparks.playbackSpeed);
		Transform lights = Singleton<LightManager>.Instance.LightParent;
		// The expected colour is red plus blue under Color's +, which adds alpha as well: (1, 0,
		// 1, 1 + 1).
		Assert.Equal(new Color(1f, 0f, 1f, 2f), lights.Find("middleLight").GetComponent<Light>().color);

		beam.CriticalStrikeSetActive(true);
		beam.CriticalStrikeParam = 0.25f;
		// The left character stands at -10, so at a quarter of the way the sprite lies between it
		// and the centre.
		Assert.InRange(beam.criticalStrikeSprite.transform.position.x, -8f, 0f);

		// Stacked, the two 0.5 s activations last 1.0 s: still on at 0.9 s, where a restart at 0.3
		// s would have ended at 0.8 s, and off by 1.1 s.
		beam.BlockActivate(0.5f, Color.green);
		Run(0.3f);
		Assert.True(beam.BlockEnabled);
		Assert.Equal(0f, sparks.emission.rate.constantMax);
		beam.BlockActivate(0.5f, Color.green);
		Run(0.6f);
		Assert.True(beam.BlockEnabled);
		Run(0.2f);
		Assert.False(beam.BlockEnabled);
		beam.BlockPermanent(Color.green);
		Run(1.5f);
		Assert.True(beam.BlockEnabled && beam.IsBlockPermanent());

		// activeSelf is sampled after each of the seven calls, so the expected array is the
		// middle's state after every toggle.
		bool[] middleOn = new bool[7];
		for (int i = 0; i < 7; i++) {
			beam.ToggleActive();
			middleOn[i] = beam.Middle.gameObject.activeSelf;
		}
		Assert.Equal(new[] { true, true, false, false, false, false, true }, middleOn);
		Assert.Single(Object.FindObjectsOfType(typeof(EnergyBall)));
		Assert.True(other.Find("LeftCoreMesh").gameObject.activeSelf);
	}

	// One attack per fire bonus shot; stamina rays, ice spikes, electric arcs; ShootMagic ends in a sparks burst.
	[Fact]
	public void BonusEffects_FireBonusAttacksPerShot_RaysSpikesArcs_ShootMagicBurstsSparks() {
		MagicFightManager fight = Fight(true, true, 1, 1);
		Run(0.1f);
		DuelCharacter left = Duelist(FightSide.Left), right = Duelist(FightSide.Right);
		BonusEffects fx = Singleton<ShootMagicController>.Instance.bonusEffects;
		EnergyBeam beam = fight.EnergyBeam;
		float param = beam.param;
		// Three shots after 2 s move the beam by three times bonusFireAttackCharge charges, one
		// attack per shot.
		fx.StartCoroutine(fx.ActivateFireBonus(left, Vector3.zero, right.character, 3));
		Run(2f);
		Assert.Equal(param + 3 * left.bonusFireAttackCharge * fight.paramPerCharge, beam.param, 4);

		Run(1.2f);
		// Counts are taken as differences from just before each call, so sprites still alive from
		// earlier effects do not skew them.
		int rays = WithClip("ExplodeLineA"), magic = WithClip("IceA");
		fx.ActivateStamina(Vector3.zero);
		// Read with no frame in between, so the rays are spawned inside ActivateStamina.
		Assert.InRange(WithClip("ExplodeLineA") - rays, fx.lifeRayMin, fx.lifeRayMax);
		fx.ActivateShield(Vector3.zero, new Vector3(10f, 0f, 0f));
		Assert.Equal(1 + fx.iceStartSegments, WithClip("IceA") - magic);
		magic = WithClip("IceA");
		fx.StartCoroutine(fx.ActivateElectric(Vector3.zero, new[] { Vector3.up, Vector3.down, Vector3.left }));
		Run(0.4f);
		// Three targets give three more sprites than one target does, so there is one per target
		// plus a fixed int count of arcs.
		Assert.Equal(3 + (int)fx.electricArcCount, WithClip("IceA") - magic);
		magic = WithClip("IceA");
		fx.StartCoroutine(fx.ActivateElectric(Vector3.zero, new[] { Vector3.up }));
		Run(0.4f);
		Assert.Equal(1 + (int)fx.electricArcCount, WithClip("IceA") - magic);

		Run(1.2f);
		ParticleSystem sparks = beam.Middle.Find("sparks").GetComponent<ParticleSystem>();
		fx.StartCoroutine(fx.ShootMagic(MagicColor.Blue, Vector3.zero, new Vector3(20f, 0f, 0f)));
		Run(0.25f);
		Assert.InRange(sparks.emission.rate.constantMax, 15f, 150f);
	}

	// A coin and a heart; a tap on it and a drag across it call back; Finish once after aliveDuration.
	[Fact]
	public void DropBonus_CoinAndHeart_TapAndDragCallBack_FinishesOnce() {
		Managers();
		// The camera at (0, 0, -10) has the bonus at the origin in front of it.
		Obj("Camera").AddComponent<Camera>().transform.position = new Vector3(0f, 0f, -10f);
		GameObject go = Obj("Bonus");
		go.layer = SingletonPersistent<Constants>.Instance.spellButtonLayer;
		go.AddComponent<tk2dSprite>().Collection = Sprites;
		go.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
		DropBonus bonus = go.AddComponent<DropBonus>();
		bonus.glowSprite = Sprite<tk2dSprite>("Glow", go.transform);
		bonus.magicSpritePrefab = Magic;
		bonus.monoMagicSpritePrefab = MonoMagic;
		bonus.MagicColor = MagicColor.Yellow;
		int touches = 0;
		bonus.Activate(new Vector3(-20f, 0f, -5f), DropBonus.BonusType.Coin, b => touches++);
		Assert.Equal(Sprites.GetSpriteIdByName("Coin"), bonus.Sprite.spriteId);
		// A second Activate on the same bonus switches it from the coin to the heart.
		bonus.Activate(Vector3.zero, DropBonus.BonusType.Heart, b => touches++);
		Assert.Equal(DropBonus.BonusType.Heart, bonus.BonusTypeProperty);
		Assert.Equal(Sprites.GetSpriteIdByName("Heart"), bonus.Sprite.spriteId);
		Run(0.1f);
		EasyTouch.RaiseSimpleTap(new Gesture { pickObject = go });
		EasyTouch.RaiseSimpleTap(new Gesture { pickObject = bonus.glowSprite.gameObject });
		// Four inputs, two callbacks; the first drag is at the screen centre, over the bonus at
		// the origin, while screen (0, 0) is a corner.
		EasyTouch.RaiseDrag(new Gesture { position = new Vector2(Screen.width / 2f, Screen.height / 2f) });
		EasyTouch.RaiseDrag(new Gesture { position = Vector2.zero });
		Assert.Equal(2, touches);

		// After the 0.1 s already run, this ends 0.1 s short of aliveDuration, and the 0.3 s run
		// next ends 0.2 s past it.
		Run(bonus.aliveDuration - 0.2f);
		Assert.Equal(0, WithClip("UnrevealA"));
		Run(0.3f);
		// The destroyed bonus equals null through the engine's fake null, though the reference is
		// still held.
		Assert.True(go == null);
		// Finish on the already finished bonus still leaves one UnrevealA sprite, not two.
		bonus.Finish();
		Assert.Equal(1, WithClip("UnrevealA"));
	}

	// ShootFire's Fire travels to its target emitting its three systems, its mesh drawing the trails, then removes itself.
	[Fact]
	public void ShootFire_FireTravelsEmitsAndRemovesItself() {
		Managers();
		Transform source = Obj("Source", null, -10f).transform, target = Obj("Target", null, 10f).transform;
		Singleton<ShootMagicController>.Instance.ShootFire(source, target, 0.5f);
		Fire fire = (Fire)Object.FindObjectsOfType(typeof(Fire))[0];
		Mesh mesh = fire.GetComponent<MeshFilter>().sharedMesh;
		// Half of the 0.5 s flight from -10 to 10 puts the fire near the middle.
		Run(0.25f);
		Assert.InRange(fire.transform.position.x, -2f, 2f);
		Assert.True(fire.coreTrailPS.Count > 0 && fire.followTrailPS.Count > 0);
		// Four vertices per trail particle, one quad each.
		Assert.Equal(4 * (fire.coreTrailPS.Count + fire.followTrailPS.Count), mesh.vertices.Length);
		Assert.Equal(Vector2.one, mesh.uv[3]);
		Assert.True(Object.FindObjectsOfType(typeof(tk2dAnimatedSprite)).Length > 0);
		Run(0.3f);
		// After 0.55 s in all, the fire has reached the target at x = 10.
		Assert.Equal(10f, fire.transform.position.x, 3);
		Run(fire.lifespanMax + 0.1f);
		Assert.True(fire == null);
		// The mesh read before the fire was destroyed is still reachable here and is left without
		// vertices.
		Assert.Empty(mesh.vertices);
		Assert.Empty(Object.FindObjectsOfType(typeof(tk2dAnimatedSprite)));
	}
}
