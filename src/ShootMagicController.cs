using UnityEngine;

/// <summary>
/// Launches each magic's shot from a caster's magic source to a target (the beam's middle).
/// </summary>
public class ShootMagicController : Singleton<ShootMagicController> {
	public GameObject firePrefab;
	public BonusEffects bonusEffects;

	public void ShootFire(Transform source, Transform target, float time) {
		GameObject go = Singleton<GameManager>.Instance.InstantiateDynamic(firePrefab, source.position, Quaternion.identity);
		go.GetComponent<Fire>().Launch(target, time);
	}

	public void ShootLife(Transform source, Transform target, float time) {
		Shoot(MagicColor.Green, source, target, time);
	}

	public void ShootElectricity(Transform source, Transform target, float time) {
		Shoot(MagicColor.Yellow, source, target, time);
	}

	public void ShootIce(Transform source, Transform target, float time) {
		Shoot(MagicColor.Blue, source, target, time);
	}

	public void ShootAsh(Transform source, Transform target, float time) {
		Shoot(MagicColor.Gray, source, target, time);
	}

	/// <summary>
	/// The line of sprites is spread over the shot's time: on average half of shootDelay passes
	/// between two sprites.
	/// </summary>
	void Shoot(MagicColor magicColor, Transform source, Transform target, float time) {
		int spriteCount = (int)((target.position - source.position).magnitude * bonusEffects.shootDensity);
		if (spriteCount > 0) {
			bonusEffects.shootDelay = 2f * time / spriteCount;
		}
		bonusEffects.StartCoroutine(bonusEffects.ShootMagic(magicColor, source.position, target.position));
	}
}
