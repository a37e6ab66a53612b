/*
 * Checks the visual effect components by building each one on bare game objects with code-made
 * sprite collections and animation prefabs. It then steps the engine frame by frame and asserts
 * positions, scales, colours, sprite ids and self-removal at chosen times. Art supplies the
 * placeholder art and tolerant comparisons. Small static builders set up one component each and
 * are shared by the tests after them. Time moves only when a test calls Run or Host.Frame, so each
 * expected value is tied to the seconds those calls add up to.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// Placeholder art made in code under the names the scripts ask for, and checks with a tolerance.
static class Art {
	// Sprites 2 x 1 units, texel 0.1.
	public static tk2dSpriteCollectionData Col(params string[] names) {
		// Each call makes its own collection object, and the definitions follow the order of
		// names, so the first name is sprite id 0.
		var c = new GameObject("col").AddComponent<tk2dSpriteCollectionData>();
		// Every definition is 2 by 1 units with 0.1 texels, which the segment and glow tests below
		// turn into their expected scales.
		c.spriteDefinitions = names.Select(n => new tk2dSpriteDefinition { name = n, texelSize = new Vector2(0.1f, 0.1f), boundsSize = new Vector3(2, 1, 0) }).ToArray();
		return c;
	}

	public static T Sprite<T>(params string[] names) where T : tk2dSprite {
		// names[0] is read, so at least one name is required; an empty call fails on the index.
		var s = new GameObject(names[0]).AddComponent<T>();
		s.Collection = Col(names);
		return s;
	}

	// A prefab of an animated sprite whose clips (10 fps, played once) last the given seconds.
	public static GameObject Anim(params (string name, float secs)[] clips) {
		var p = Host.NewPrefab("anim");
		var s = p.AddComponent<tk2dAnimatedSprite>();
		s.Collection = Col("a");
		// frameCount is secs times 10, truncated, so at 10 fps a clip lasts its given seconds:
		// ("Short", 0.1) gives 1 frame and ("Long", 1) gives 10.
		s.clips = clips.Select(c => new tk2dSpriteAnimationClip { name = c.name, frameCount = (int)(c.secs * 10), fps = 10 }).ToArray();
		return p;
	}

	/// <summary>
	/// Tests whose components need a game manager create one first with this.
	/// </summary>
	public static GameManager GM() => new GameObject("GM").AddComponent<GameManager>();

	/// <summary>
	/// Compares by distance rather than per axis, and puts both values in the failure message.
	/// </summary>
	public static void Near(Vector3 a, Vector3 b, float tol = 1e-3f) => Assert.True((a - b).magnitude < tol, a + " != " + b);

	/// <summary>
	/// Alpha is ignored: only r, g and b are compared, as a vector with the default tolerance.
	/// </summary>
	public static void Near(Color a, Color b) => Near(new Vector3(a.r, a.g, a.b), new Vector3(b.r, b.g, b.b));
}

public class EffectsTests : EngineTest {
	/// <summary>
	/// Every animated sprite in the scene, including those the components under test spawned.
	/// </summary>
	static tk2dAnimatedSprite[] Anims() => Object.FindObjectsOfType<tk2dAnimatedSprite>();

	[Fact]
	public void FlashHintDrawsLineAndArcFlaresThenEmitsAtItsRate() {
		Art.GM();
		var h = new GameObject("hint").AddComponent<FlashHint>();
		h.gameObject.layer = 5;
		// Both prefab slots share one prefab whose 10-second clips outlast the test, so no spawned
		// sprite finishes before the counts.
		h.arcFlarePrefab = h.duelMagicPrefab = Art.Anim(("GemArcFlareBBright", 10), ("BonusFlareA", 10));
		// From (1, 2, 0) to (-5, 2, 3): the line is expected midway at (-2, 2, 0), with z
		// flattened, and scaled in y to the 6-unit xy distance.
		h.Activate(new Vector3(1, 2, 0), Vector3.up, new Vector3(-5, 2, 3));
		Color c = h.MultiplyColor(5, SingletonPersistent<Constants>.Instance.GetMagicColor(MagicColor.Red));
		// The line keeps the default layer 0 while the flares take the hint's layer 5, which is
		// how the test tells them apart.
		var line = Anims().Single(s => s.gameObject.layer == 0);
		Art.Near(line.transform.position, new Vector3(-2, 2, 0));
		Assert.Equal(6f, line.scale.y, 3);
		var flares = Anims().Where(s => s.gameObject.layer == 5).ToArray();
		Assert.Equal(5, flares.Length);
		foreach (var f in flares) {
			// Each flare sits 2 units from the hint in the xy plane and starts at the colour
			// multiplied by 5 once more.
			Assert.Equal(2f, ((Vector2)(f.transform.position - h.transform.position)).magnitude, 3);
			Art.Near(f.color, h.MultiplyColor(5, c));
		}
		// One second later the first flare has settled to c, and 5 more flares have been emitted,
		// 10 on layer 5 in all.
		Run(1f);
		Art.Near(flares[0].color, c);
		Assert.Equal(10, Anims().Count(s => s.gameObject.layer == 5));
	}

	static SwipeHint Swipe(params Vector3[] points) {
		var h = new GameObject("swipe").AddComponent<SwipeHint>();
		// Id 0 is the raised finger and id 1 the pressed one, as Hand checks.
		h.handSprite = Art.Sprite<tk2dSprite>("HandFingerUp", "HandFingerDown");
		h.handSprite.transform.parent = h.transform;
		// The start position; without waypoints the hand presses here.
		h.handSprite.transform.position = new Vector3(7, 7, 0);
		if (points.Length > 0) h.waypoints = points;
		h.Play();
		return h;
	}

	// At time t the hand is shown or not, with sprite id 0 (finger up) or 1, at pos.
	static void Hand(SwipeHint h, float t, bool shown, int id, Vector3 pos) {
		while (Time.time < t) Host.Frame(0.02f);
		// The loop above stops at the first 0.02 s frame at or past t, so each check falls within
		// one frame of the asked time.
		Assert.Equal(shown, h.handSprite.gameObject.activeSelf);
		Assert.Equal(id, h.handSprite.spriteId);
		// The raised finger is drawn at scale 1.2 and the pressed one at 1, so the scale follows
		// the sprite id.
		Assert.Equal(id == 0 ? 1.2f : 1f, h.handSprite.transform.localScale.x);
		Art.Near(h.handSprite.transform.position, pos, 0.1f);
	}

	[Fact]
	public void SwipeHintLoopsTheHandAlongItsWaypoints() {
		Vector3 a = Vector3.zero, b = new Vector3(4, 0, 0), c = new Vector3(4, 4, 0);
		var h = Swipe(a, b, c);
		// Expected timeline: raised at a by 0.25 s, pressed by 0.75 s, pressed at b at 2.5 s,
		// raised at c at 4.75 s, hidden at 6 s, and raised at a again at 7.25 s.
		Hand(h, 0.25f, true, 0, a);
		Hand(h, 0.75f, true, 1, a);
		Hand(h, 2.5f, true, 1, b);
		Hand(h, 4.75f, true, 0, c);
		Hand(h, 6f, false, 0, c);
		Hand(h, 7.25f, true, 0, a);
	}

	[Fact]
	public void SwipeHintWithoutWaypointsPressesInPlace() {
		// Without waypoints the hand stays at (7, 7, 0) and only presses, lifts, hides and
		// reappears.
		var h = Swipe();
		Vector3 p = new Vector3(7, 7, 0);
		Hand(h, 0.75f, true, 1, p);
		Hand(h, 1.25f, true, 0, p);
		Hand(h, 2.5f, false, 0, p);
		Hand(h, 3.75f, true, 0, p);
	}

	[Fact]
	public void ExpandRingGrowsFadesAndRemovesItself() {
		var g = new GameObject("ring");
		var r = g.AddComponent<MeshRenderer>();
		r.sharedMaterial = new Material(Shader.Find("ring")) { color = Color.white };
		g.AddComponent<ExpandRing>();
		// One frame after being added the ring is at scale 2.
		Host.Frame(0.02f);
		Assert.Equal(2f, g.transform.localScale.x);
		Run(1f);
		// After one second it has grown and faded partway; by 2.1 s in all the object is gone.
		Assert.InRange(g.transform.localScale.x, 2.5f, 9.9f);
		Assert.InRange(r.material.color.a, 0.01f, 0.9f);
		Run(1.1f);
		Assert.True(g == null);
	}

	[Fact]
	public void EnergyBeamWarningRestartsItsAnimatorsTintsAndRemovesItself() {
		var g = new GameObject("warn");
		var kids = Enumerable.Range(0, 2).Select(i => Art.Sprite<tk2dSprite>("k")).ToArray();
		foreach (var k in kids) {
			k.transform.parent = g.transform;
			k.gameObject.AddComponent<tk2dSpriteAnimator>();
		}
		var anim = kids.Select(k => k.GetComponent<tk2dSpriteAnimator>()).ToArray();
		// Only the first animator is started and runs 0.5 s, so the restart below shows on a clip
		// that had advanced.
		anim[0].Play();
		Run(0.5f);
		// Within one frame of adding the warning, both child animators are playing near clip time
		// 0.
		var w = g.AddComponent<EnergyBeamWarning>();
		Host.Frame(0.02f);
		Assert.All(anim, a => Assert.True(a.Playing && a.ClipTime < 0.03f));
		w.SetColor(Color.red);
		Assert.All(kids, k => Assert.Equal(Color.red, k.color));
		// The object survives about 0.92 s after the warning was added and is gone by about 1.12
		// s.
		Run(0.9f);
		Assert.False(g == null);
		Run(0.2f);
		Assert.True(g == null);
	}

	static GradBackground Grad() {
		var g = new GameObject("bg").AddComponent<GradBackground>();
		var q = new GameObject("quad");
		q.transform.parent = g.transform;
		// The gradient's material sits on a child quad, not on the background object.
		q.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("ramp"));
		return g;
	}

	[Fact]
	public void GradBackgroundSetsColorsAndFadesFromBlack() {
		var g = Grad();
		// The second colour is the background one.
		g.SetColors(Color.green, Color.white);
		Assert.Equal(Color.white, g.RampBgColor);
		g.FadeFromBlack(Color.red, Color.blue);
		Assert.Equal(Color.black, g.RampFgColor);
		Assert.Equal(Color.black, g.RampBgColor);
		// The background reaches its target by about 2 s while the foreground is still partway,
		// arriving by about 4 s.
		Run(2.1f);
		Art.Near(g.RampBgColor, Color.blue);
		Assert.InRange(g.RampFgColor.r, 0.1f, 0.99f);
		Run(2f);
		Art.Near(g.RampFgColor, Color.red);
	}

	[Fact]
	public void GradBackgroundFlashesErrorsUntilCleared() {
		var g = Grad();
		g.errorColorA = Color.white;
		g.errorColorB = Color.green;
		// One error cycle per second, so the 50 frames of 0.02 s below cover a whole cycle.
		g.errorCycleDuration = 1f;
		g.FadeFromBlack(Color.red, Color.blue);
		Run(0.5f);
		// Reported 0.5 s into the fade; within 0.2 s the foreground shows errorColorA.
		g.ReportError();
		Run(0.2f);
		Art.Near(g.RampFgColor, Color.white);
		Run(20f);
		float lo = 1f, hi = 0f;
		for (int i = 0; i < 50; i++) {
			Host.Frame(0.02f);
			lo = Mathf.Min(lo, g.RampBgColor.g);
			hi = Mathf.Max(hi, g.RampBgColor.g);
		}
		// Even 20 s later the background's green channel still swings from under 0.1 to over 0.9
		// within one cycle.
		Assert.True(lo < 0.1f && hi > 0.9f);
		// Clearing restores both fade targets within 0.2 s, and the background then holds.
		g.ClearError();
		Run(0.2f);
		Art.Near(g.RampFgColor, Color.red);
		Art.Near(g.RampBgColor, Color.blue);
		Run(2f);
		Art.Near(g.RampBgColor, Color.blue);
	}

	// A segment whose sprite is scaled 2, texel 0.1, growing from (1, 1) to (4, 5): 5 long, 25 texels.
	static T Segment<T>(System.Action onGrown) where T : GrowingSegment {
		var s = Art.Sprite<tk2dTiledSprite>("seg");
		s.scale = new Vector3(2, 2, 1);
		var g = s.gameObject.AddComponent<T>();
		// Length 5 along (0.6, 0.8) over 1 s; each texel spans 0.1 × 2 = 0.2 units, so full length
		// is 5 / 0.2 = 25 texels.
		g.StartGrowth(null, new Vector3(1, 1, 0), new Vector3(4, 5, 0), 1f, x => onGrown());
		return g;
	}

	[Fact]
	public void GrowingSegmentGrowsToFullLengthAndCallsBackOnce() {
		int calls = 0;
		var g = Segment<GrowingSegment>(() => calls++);
		var s = g.GetComponent<tk2dTiledSprite>();
		// Starts empty, turned toward the end point and placed at the start point.
		Assert.Equal(0f, s.dimensions.x);
		Art.Near(g.transform.rotation * Vector3.right, new Vector3(0.6f, 0.8f, 0));
		Art.Near((Vector2)g.transform.position, new Vector2(1, 1));
		Run(0.5f);
		// Halfway through its second the length is between 10 and 15 texels and the callback has
		// not run.
		Assert.InRange(s.dimensions.x, 10f, 15f);
		Assert.Equal(0, calls);
		Run(1f);
		// Full 25 texels and grown, with exactly one callback despite the extra half second.
		Assert.Equal(25f, s.dimensions.x, 3);
		Assert.True(g.IsGrown);
		Assert.Equal(1, calls);
	}

	[Fact]
	public void BonusLifeSegmentDoesNotGrowByItself() {
		int calls = 0;
		// Same setup, but this subclass stays at zero length and never calls back.
		var g = Segment<BonusLifeSegment>(() => calls++);
		Run(2f);
		Assert.Equal(0f, g.GetComponent<tk2dTiledSprite>().dimensions.x);
		Assert.False(g.IsGrown);
		Assert.Equal(0, calls);
	}

	// A glow 10 wide without variation on a 2-unit sprite: scale x 5.
	static SegmentGlow Glow(bool destroyOnFade) {
		var s = Art.Sprite<tk2dSprite>("glow");
		var g = s.gameObject.AddComponent<SegmentGlow>();
		// No variation, so the glow is exactly 10 wide: 10 / 2 units = scale 5.
		g.widthVariation = 0f;
		g.destroyOnFade = destroyOnFade;
		Host.Frame(0.02f);
		return g;
	}

	[Fact]
	public void SegmentGlowBoostsItsWidthAndFadesOutToDestroy() {
		var g = Glow(true);
		Assert.Equal(5f, g.Sprite.scale.x, 3);
		// Factor 3 for 1 s: scale 15 on the next frame, back to 5 afterwards.
		g.BoostWidth(3f, 1f);
		Host.Frame(0.02f);
		Assert.Equal(15f, g.Sprite.scale.x, 3);
		Run(1f);
		Assert.Equal(5f, g.Sprite.scale.x, 3);
		// With destroyOnFade the 0.5 s fade-out shrinks the width and removes the object by 0.6 s.
		g.DoFadeOut(0.5f);
		Run(0.3f);
		Assert.InRange(g.Sprite.scale.x, 1f, 4f);
		Run(0.3f);
		Assert.True(g == null);
	}

	// A glow that keeps its object, hidden by a fade-out.
	static SegmentGlow Hidden() {
		var g = Glow(false);
		// The 0.3 s run lets the 0.2 s fade-out finish.
		g.DoFadeOut(0.2f);
		Run(0.3f);
		return g;
	}

	[Fact]
	public void SegmentGlowFadeOutHidesAndFadeInShowsAgain() {
		var g = Hidden();
		Assert.False(g == null);
		// Without destroyOnFade the fade-out deactivates the object instead of destroying it.
		Assert.False(g.gameObject.activeSelf);
		// Fading in reactivates it at once and grows from near zero back to scale 5.
		g.DoFadeIn(0.5f);
		Host.Frame(0.02f);
		Assert.True(g.gameObject.activeSelf);
		Assert.InRange(g.Sprite.scale.x, 0f, 0.5f);
		Run(1f);
		Assert.Equal(5f, g.Sprite.scale.x, 3);
	}

	// The finished fade-out must end, or the next Update hides the boosted glow again.
	[Fact]
	public void SegmentGlowBoostShowsAGlowHiddenByAFadeOut() {
		var g = Hidden();
		// The boost has to reactivate the hidden glow and keep it active.
		g.BoostWidth(2f, 1f);
		Run(0.1f);
		Assert.True(g.gameObject.activeSelf);
	}
}
