/*
 * Saves the velocity a particle is born with in birth_v, then keeps only 1% of it.
 */
using UnityEngine;

public class FireCoreTrailParticle : MagicParticle {
	public Vector3 birth_v;

	public override void Birth ()
	{
		birth_v = velocity;
		velocity *= 0.01f;
	}
	
}
