using UnityEngine;

/// <summary>
/// A splash off the beam's middle: a sprite of the beam's splashSpritePrefab that follows the
/// particle and is removed with it.
/// </summary>
public class SplashParticle : MagicParticle {
	GameObject go;

	public override void Birth() {
		// The owning system's data must be the EnergyBeam.
		EnergyBeam beam = (EnergyBeam)psystem.data;
		go = Singleton<GameManager>.Instance.InstantiateDynamic(beam.splashSpritePrefab, position, Quaternion.identity);
		tk2dSprite splashSprite = go.GetComponent<tk2dSprite>();
		splashSprite.scale = splashSprite.scale * size;
	}

	public override void Step(float dt) {
		base.Step(dt);
		go.transform.localPosition = position;
	}

	public override void Death() {
		GameManager.Destroy(go);
	}
}
