/*
 * Exercises small helper components and the protected utilities of MonoBehaviourBase. Probe
 * subclasses MonoBehaviourBase and forwards its protected methods, with a fixed rate of 5 for
 * StepTowardValue, so the tests can call them on a live object. The other tests build a noisy
 * light, sample SmoothRandom, evaluate Curve3D open and looped, and let TestSprite spawn from a
 * code-made prefab, checking results after frames run.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Marker interface that Probe implements, used to test lookups by interface.
/// </summary>
public interface IPing { }

/// Opens MonoBehaviourBase's protected helpers to the tests.
public class Probe : MonoBehaviourBase, IPing {
	/// <summary>
	/// Counts Ping calls, so the test sees when the delayed call fired.
	/// </summary>
	public int pings;
	void Ping() { pings++; }
	public void Later(float t) => Invoke(Ping, t);
	/// <summary>
	/// Rate fixed at 5: with dt 0.1 the remaining gap shrinks by e^-0.5.
	/// </summary>
	public float Step(float a, float b, float dt) => StepTowardValue(a, b, 5f, dt);
	public Vector3 Step(Vector3 a, Vector3 b, float dt) => StepTowardValue(a, b, 5f, dt);
	public float B(float t, float b) => Bias(t, b);
	public float BI(float t, float d) => BiasToInteger(t, d);
	public Transform Find(Transform p, string n) => FindTransform(p, n);
}

public class HelperTests : EngineTest {
	static LightIntensityNoise Lamp(float amplitude) {
		var g = new GameObject("lamp");
		g.AddComponent<Light>();
		var n = g.AddComponent<LightIntensityNoise>();
		n.amplitude = amplitude;
		// Base intensity 2; the light's value is judged around it.
		n.Intensity = 2f;
		return n;
	}

	[Fact]
	public void LightIntensityNoiseVariesTheLightAroundItsIntensity() {
		var l = Lamp(1f).GetComponent<Light>();
		var seen = Enumerable.Range(0, 100).Select(i => { Host.Frame(0.02f); return l.intensity; }).ToList();
		// With amplitude 1 over 100 frames the intensity stays within 0 to 4, and most samples
		// differ.
		Assert.All(seen, v => Assert.InRange(v, 0f, 4f));
		Assert.True(seen.Distinct().Count() > 50);
		Assert.True(seen.Max() - seen.Min() > 0.2f);
	}

	[Fact]
	public void LightIntensityNoiseBoostDecaysAndDimReplacesTheIntensity() {
		// Amplitude 0 removes the noise, so the light equals the intensity.
		var n = Lamp(0f);
		var l = n.GetComponent<Light>();
		Host.Frame(0.02f);
		Assert.Equal(2f, l.intensity);
		// Two boosts add: 2 + 1 + 1 = 4 on the next frame.
		n.Boost(1f);
		n.Boost(1f);
		Host.Frame(0.02f);
		Assert.Equal(4f, l.intensity, 4);
		Run(2f);
		// After 2 s the boost part of 2 has decayed by e^-1.
		Assert.Equal(2f + 2f * (float)Math.Exp(-1), l.intensity, 1);
		// With dim set the light settles at 0.1 after 20 s.
		n.dim = true;
		Run(20f);
		Assert.Equal(0.1f, l.intensity, 3);
	}

	[Fact]
	public void SmoothRandomGivesTheSameValueForTheSameTimeAndSpeed() {
		Run(1f);
		// Same time and speed give the same value; another speed or a later time gives another.
		Assert.Equal(SmoothRandom.Get(3f), SmoothRandom.Get(3f));
		Vector3 v = SmoothRandom.GetVector3(50f);
		Assert.True(v == SmoothRandom.GetVector3(50f));
		Assert.False(v == SmoothRandom.GetVector3(80f));
		Run(1f);
		Assert.False(v == SmoothRandom.GetVector3(50f));
	}

	/// <summary>
	/// An open curve reaches these at t = 0, 1/3, 2/3 and 1; a looped one at t = 0, 1/4, 2/4 and
	/// 3/4, returning to the first at 1.
	/// </summary>
	static readonly Vector3[] pts = { Vector3.zero, new Vector3(2, 1, 0), new Vector3(3, 3, 1), new Vector3(0, 4, 2) };

	[Fact]
	public void Curve3DPassesThroughItsPointsOpenAndLooped() {
		Curve3D open = new Curve3D(pts), loop = new Curve3D(pts, true);
		for (int i = 0; i < 4; i++) {
			Art.Near(open.pointAt(i / 3f), pts[i]);
			Art.Near(loop.pointAt(i / 4f), pts[i]);
		}
		Art.Near(loop.pointAt(1f), pts[0]);
		// Out-of-range t on an open curve clamps to its ends.
		Art.Near(open.pointAt(-1f), pts[0]);
		Art.Near(open.pointAt(2f), pts[3]);
		// Halfway along the first segment the loop bends toward the last point; the open end does not.
		Assert.True((open.pointAt(1 / 6f) - loop.pointAt(1 / 8f)).magnitude > 0.1f);
	}

	[Fact]
	public void Curve3DCopyAndTransformMovesTheCurve() {
		var src = new Curve3D(pts, true);
		var copy = new Curve3D(src);
		var m = Matrix4x4.TRS(new Vector3(1, 2, 3), Quaternion.Euler(0, 0, 90), new Vector3(2, 2, 2));
		// Each point of copy becomes m applied to the matching point of src, and src stays where
		// it was.
		copy.CopyAndTransform(src, m);
		foreach (float t in new[] { 0f, 0.3f, 0.95f }) {
			Art.Near(copy.pointAt(t), m.MultiplyPoint(src.pointAt(t)));
		}
		Art.Near(src.pointAt(0.25f), pts[1]);
	}

	[Fact]
	public void TestSpriteSpawnsASpriteAFrameAndRemovesFinishedOnes() {
		Art.GM();
		var t = new GameObject("test").AddComponent<TestSprite>();
		// Short lasts 0.1 s (1 frame at 10 fps) and Long 1 s.
		t.animPrefab = Art.Anim(("Short", 0.1f), ("Long", 1f));
		t.clips = new[] { "Short", "Long" };
		Host.Frame(0.02f);
		Assert.True(UnityEngine.Object.FindObjectsOfType<tk2dAnimatedSprite>().Single().Playing);
		Run(2f);
		var live = UnityEngine.Object.FindObjectsOfType<tk2dAnimatedSprite>();
		// After 2 s, spawning continues while finished sprites are removed, so the count stays
		// between 10 and 45, with both flips present.
		Assert.InRange(live.Length, 10, 45);
		Assert.Contains(live, s => s.FlipX);
		Assert.Contains(live, s => !s.FlipX);
	}

	[Fact]
	public void MonoBehaviourBaseInvokesTasksAndFindsComponentsAndTransforms() {
		var p = new GameObject("probe").AddComponent<Probe>();
		// Ping is due 0.5 s later: not yet at 0.4 s, exactly once by 1.4 s.
		p.Later(0.5f);
		Run(0.4f);
		Assert.Equal(0, p.pings);
		Run(1f);
		Assert.Equal(1, p.pings);
		Assert.Same(p, p.GetInterfaceComponent<IPing>());
		p.gameObject.AddComponent<SwipeHint>();
		Assert.Equal(new IPing[] { p, p }, MonoBehaviourBase.FindObjectsOfInterface<IPing>());
		Assert.Same(p, p.GetSafeComponent<Probe>());
		// GetSafeComponent gives the component, or null when the object lacks it.
		Assert.Null(p.GetSafeComponent<StatusBar>());
		var parent = new GameObject("parent").transform;
		parent.localScale = new Vector3(3, 3, 3);
		// Under a parent scaled 3 the probe's world scale becomes 3.
		p.SetParentWithoutScale(parent);
		Assert.Equal(3f, p.transform.lossyScale.x);
		// FindTransform searches by name under the given parent and gives null for no match.
		Assert.Same(p.transform, p.Find(parent, "probe"));
		Assert.Null(p.Find(parent, "none"));
	}

	[Fact]
	public void StepTowardValueIsTheSameForAnyFrameSplit() {
		var p = new GameObject("probe").AddComponent<Probe>();
		float one = p.Step(10f, 0f, 0.1f);
		// 10 × e^(-5 × 0.1) ≈ 6.065; two 0.05 s steps match since e^-0.25 squared is e^-0.5.
		Assert.Equal(10 * Math.Exp(-0.5), one, 4);
		Assert.Equal(one, p.Step(p.Step(10f, 0f, 0.05f), 0f, 0.05f), 4);
		Vector3 a = new Vector3(10, -4, 2), b = new Vector3(1, 1, 1);
		Art.Near(p.Step(a, b, 0.1f), p.Step(p.Step(a, b, 0.03f), b, 0.07f));
		// The result equals a lerp by 1 - e^(-rate × dt).
		Art.Near(p.Step(a, b, 0.1f), Vector3.Lerp(a, b, 1 - (float)Math.Exp(-0.5)));
	}

	[Fact]
	public void BiasBendsTAndBiasToIntegerSnapsOnlyWithinTheGap() {
		var p = new GameObject("probe").AddComponent<Probe>();
		// Bias maps 0.5 to b, is the identity for b = 0.5, and clamps t to 0..1.
		Assert.Equal(0.8f, p.B(0.5f, 0.8f), 5);
		Assert.Equal(0.3f, p.B(0.3f, 0.5f), 5);
		Assert.Equal(1f, p.B(7f, 0.2f));
		Assert.Equal(0f, p.B(-2f, 0.2f));
		// Snaps only when closer than the gap: 2.875 is 0.125 from 3 and -1.125 is 0.125 from -1,
		// but 2.25 is 0.25 from 2 and stays.
		Assert.Equal(3f, p.BI(2.875f, 0.25f));
		Assert.Equal(-1f, p.BI(-1.125f, 0.25f));
		Assert.Equal(2.25f, p.BI(2.25f, 0.25f));
	}
}
