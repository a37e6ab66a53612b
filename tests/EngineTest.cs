using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// Base of every test: a fresh engine stand-in, and frames run on demand.
public abstract class EngineTest {
	protected EngineTest() {
		Host.Reset();
	}

	public static void Run(float seconds, float dt = 0.02f) {
		for (float t = 0f; t < seconds; t += dt) {
			Host.Frame(dt);
		}
	}
}
