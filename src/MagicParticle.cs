using UnityEngine;

/// <summary>
/// One particle of a MagicParticleSystem: moves by its velocity and ages until its lifespan.
/// </summary>
public class MagicParticle {
	public Vector3 position;
	public Vector3 velocity;
	public float size;
	public float age;
	public float lifespan;
	public MagicParticleSystem psystem;

	public virtual void Birth() {
	}

	public virtual void Step(float dt) {
		age += dt;
		position += velocity * dt;
	}

	public virtual void Death() {
	}
}
