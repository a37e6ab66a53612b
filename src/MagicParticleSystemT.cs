using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pool of up to maxParticles particles of type T (made by the factory), emitted, stepped and
/// killed at the end of their lifespan.
/// </summary>
public class MagicParticleSystem<T> : MagicParticleSystem, IEnumerable<T> where T : MagicParticle, new() {
	readonly int maxParticles;
	readonly Func<T> factory;
	readonly List<T> particles = new List<T>();
	float emitDebt;

	public MagicParticleSystem(int maxParticles) : this(maxParticles, () => new T()) {
	}

	public MagicParticleSystem(int maxParticles, Func<T> factory) {
		this.maxParticles = maxParticles;
		this.factory = factory;
	}

	public int Count {
		get {
			return particles.Count;
		}
	}

	/// <summary>
	/// Emits amount particles (the fraction carried to the next call), at most maxCount of them
	/// this call and none past maxParticles, each living a random time between the two lifespans.
	/// </summary>
	public void Emit(float amount, Vector3 position, Vector3 velocity, float size, float minLifespan, float maxLifespan, int maxCount) {
		emitDebt += amount;
		int count = Mathf.Min((int)emitDebt, maxCount);
		emitDebt -= (int)emitDebt;
		for (int i = 0; i < count && particles.Count < maxParticles; i++) {
			T p = factory();
			p.psystem = this;
			p.position = position;
			p.velocity = velocity;
			p.size = size;
			p.lifespan = UnityEngine.Random.Range(minLifespan, maxLifespan);
			particles.Add(p);
			p.Birth();
		}
	}

	public void Step(float dt) {
		for (int i = 0; i < particles.Count; i++) {
			T p = particles[i];
			p.Step(dt);
			if (p.age >= p.lifespan) {
				p.Death();
				particles.RemoveAt(i);
				i--;
			}
		}
	}

	public IEnumerator<T> GetEnumerator() {
		return particles.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator() {
		return GetEnumerator();
	}
}
