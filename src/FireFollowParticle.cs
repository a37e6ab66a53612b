/*
 * A fire particle that follows the core trail. Birth adds a random kick of up to 25 on each axis.
 * Each Step weights every core-trail particle, reached through the system's data, by inverse
 * squared distance and steers toward their weighted mean position and birth velocity while
 * swinging sideways.
 */
using UnityEngine;

public class FireFollowParticle : MagicParticle {

	public override void Birth ()
	{
		velocity += 50 * new Vector3(UnityEngine.Random.value - 0.5f, UnityEngine.Random.value - 0.5f, UnityEngine.Random.value - 0.5f);
	}

	public override void Step (float dt)
	{
		base.Step(dt);
		
		MagicParticleSystem<FireCoreTrailParticle> coreTrailPS = (MagicParticleSystem<FireCoreTrailParticle>)psystem.data;
		
		float wSum = 0f;
		Vector3 pSum = new Vector3(0f, 0f, 0f);
		Vector3 vBirthSum = new Vector3(0f, 0f, 0f);
		foreach (FireCoreTrailParticle p2 in coreTrailPS) {
			float w = 1f / (p2.position - position).sqrMagnitude;
			wSum += w;
			pSum += w * p2.position;
			vBirthSum += w * p2.birth_v;
		}
		float wMult = 1f;
		if (wSum > 0f)
			wMult /= wSum;
		vBirthSum *= wMult;
		pSum *= wMult;
		
		float pct = age / lifespan;
		float m = vBirthSum.magnitude;
		Vector3 unitBSum = vBirthSum.normalized;
		Vector3 unitBSumR = new Vector3(-unitBSum.y, unitBSum.x, unitBSum.z);
		// The offset 2*sin(4π·age/lifespan) makes two full waves over the particle's life,
		// perpendicular to the mean birth velocity in the xy plane.
		float perp = 2f * Mathf.Sin(2f * Mathf.PI * 2f * pct);
		Vector3 p3 = pSum + perp * unitBSumR;
		
		Vector3 vPerp = 60f * (p3 - position);
		
		Vector3 v2 = 0.5f * vBirthSum + 0.5f * vPerp;
		Vector3 v3 = 0.7f * m * v2.normalized;
		
		// Speed becomes 0.7 of the mean birth speed; a new heading that agrees with the current
		// one replaces it, otherwise only 20% is blended in.
		if (Vector3.Dot(v3, velocity) > 0f) {
			velocity = v3;
		} else {
			velocity = 0.8f * velocity + 0.2f * v3;
		}
	}
}
