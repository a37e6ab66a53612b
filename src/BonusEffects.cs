/*
 * Spawns short-lived sprite effects for fire, life, ice and electric magic and for a trail of
 * magic sprites between two points, all through SpriteBase.CreateAnimSprite, with beams stretched
 * between two points by SpriteBase.SetEndPoints. Methods that return IEnumerator are coroutines:
 * they spread sprites over time with randomized waits, so the caller has to run them with
 * StartCoroutine. ActivateFireBonus also drives gameplay by calling the character's
 * BonusFireAttack once per shot. ActivateElectric starts ShockButton as a second coroutine on this
 * component. ShootMagic finishes by bursting sparks on the fight manager's energy beam. The public
 * fields are tuning values for counts, widths, jitter and delays.
 */
using UnityEngine;
using System.Collections;

/*
Create prefab:
- magicSpritePrefab
- Assign to effects
- Call in response to attack or revive
*/

public class BonusEffects : MonoBehaviourBase {
	/// <summary>
	/// The plain prefab is used with white tint for FlameletC, IceA and ElectricB; the mono prefab
	/// is used where a magic color tints the sprite (QuickBeamA, ExplodeLineA).
	/// </summary>
	public GameObject magicSpritePrefab;
	public GameObject monoMagicSpritePrefab;

	// Common:
	public float effectOffsetZ = 0.5f;
	// Fire:
	public float bonusFireDelay = 0.6f;
	/// <summary>
	/// Jitter is a full span: it is multiplied by Random.Range(-0.5, 0.5), so the default 5 offsets
	/// each axis by up to ±2.5.
	/// </summary>
	public float bonusFireJitter = 5;
	/// <summary>
	/// Flare count is drawn by integer Random.Range(1, max + 1), giving 1 to 6 flares per shot with
	/// the default.
	/// </summary>
	public int bonusFireMaxFlares = 6;
	public float bonusFireWidth = 20;
	public float bonusFireFlareScale = 2;
	// LifeRay:
	public int lifeRayMin = 5;
	/// <summary>
	/// Inclusive upper bound, because the ray count is drawn with Random.Range(lifeRayMin,
	/// lifeRayMax + 1).
	/// </summary>
	public int lifeRayMax = 8;
	public float rayOffsetZ = -5;
	/// <summary>
	/// Ray x scale is width * (1 ± variation) and y scale is length * (1 ± variation); with the
	/// defaults that is 15..45 wide and 360..540 long.
	/// </summary>
	public float lifeRayWidthScale = 30;
	public float lifeRayWidthVariation = 0.5f;
	public float lifeRayLengthScale = 450;
	public float lifeRayLengthVariation = 0.2f;
	// Ice:
	public int iceStartSegments = 6;
	public float iceSegmentJitter = 10;
	public float iceWidth = 20;
	public float iceFingerWidth = 10;
	public float iceWidthVariation = 0.10f;
	public float iceOvershootLength = 5;
	// Electric:
	public float electricArcCount = 3;
	public float electricDelay = 0.1f;
	public float electricWidth = 20;
	public float shockScaleVariation = 0.5f;
	// Shoot magic:
	public float shootDensity = 0.1f; // 1 sprite every 10 pixels
	/// <summary>
	/// Rotation is offset by ±half of this value, so 360 lets each sprite face any direction.
	/// </summary>
	public float shootAngleVariation = 360;
	public float shootDelay = 0.1f;
	public float shootScaleVariation = 0.2f;

	/// <summary>
	/// Fires shotCount beams from sourcePosition at random bones of the target, each with
	/// 1..bonusFireMaxFlares flares along it and one BonusFireAttack. With shotCount 0 only the
	/// sound plays, and the 1/shotCount division is never reached.
	/// </summary>
	public IEnumerator ActivateFireBonus(DuelCharacter character, Vector3 sourcePosition, CharBase targetCharBase, int shotCount) {
		AudioController.Play("Thunder Clap", 0.5f, 0, 0);

		Color fireColor = SingletonPersistent<Constants>.Instance.GetMagicColor(MagicColor.Red);
		
		for (int i = 0; i < shotCount; i++) {
			// Each shot is its own attack, dealt before that shot's visuals are spawned.
			character.BonusFireAttack(1.0f / shotCount);

			// Created at the origin; SetEndPoints then moves and stretches it from the source to
			// the jittered end point.
			tk2dAnimatedSprite sprite = SpriteBase.CreateAnimSprite(monoMagicSpritePrefab, "QuickBeamA", Vector3.zero, Quaternion.identity, 1.0f, fireColor);

			Vector3 targetPos = targetCharBase.GetRandomBone().position;

			Vector3 jitterPos = new Vector3(bonusFireJitter * Random.Range(-0.5f, 0.5f),
				                            bonusFireJitter * Random.Range(-0.5f, 0.5f),
				                            0);
			Vector3 endPos = targetPos + jitterPos;

			SpriteBase.SetEndPoints(sprite, 
			                        sourcePosition,
			                        endPos,
			                        0,
			                        0,
			                        true,
			                        bonusFireWidth);

			// Flares
			Transform spriteTransform = sprite.transform;
			// Read after SetEndPoints so that every flare takes the beam's orientation.
			Quaternion beamRot = spriteTransform.localRotation;

			int flareCount = Random.Range(1, bonusFireMaxFlares + 1);
			for (int j = 0; j < flareCount; j++) {
				Vector3 jitterFlarePos = new Vector3(bonusFireJitter * Random.Range(-0.5f, 0.5f),
					                                 bonusFireJitter * Random.Range(-0.5f, 0.5f),
					                                 0);
				// The 0.2..0.8 lerp keeps flares on the middle 60% of the beam and away from both
				// ends.
				Vector3 flarePos = Vector3.Lerp(sourcePosition, endPos, Random.Range(0.2f, 0.8f)) + jitterFlarePos;

				SpriteBase.CreateAnimSprite(magicSpritePrefab, "FlameletC", flarePos,
					                        beamRot, bonusFireFlareScale, Color.white);
			}

			// Waits 0.3..1 times the delay between shots; with the default that is 0.18..0.6
			// seconds.
			yield return new WaitForSeconds(bonusFireDelay * Random.Range(0.3f, 1));
		}
	}

	/// <summary>
	/// Bursts green rays outward from targetPosition, between lifeRayMin and lifeRayMax of them.
	/// </summary>
	public void ActivateStamina(Vector3 targetPosition) {
		AudioController.Play("Thunder Clap", 0.2f, 0, 0);

		// Life sparks:
		Color lifeColor = SingletonPersistent<Constants>.Instance.GetMagicColor(MagicColor.Green);

		int rayCount = Random.Range(lifeRayMin, lifeRayMax + 1);
		for (int i = 0; i < rayCount; i++) {
			// Cuts the circle into rayCount equal sectors and puts ray i at a random point inside
			// sector i, so rays never bunch up; with 5 rays, i = 2 and a random value of 0.5, the
			// result is 0.5, which is 180°.
			float rayZRotation = (i + Random.value) / rayCount;

			Quaternion rotation = Quaternion.Euler(0, 0, rayZRotation * 360);

			tk2dAnimatedSprite lifeSprite = SpriteBase.CreateAnimSprite(monoMagicSpritePrefab, "ExplodeLineA",
				                                                        targetPosition, rotation, 1.0f, lifeColor);

			// x is the ray's width and y its length, so the rays grow along their rotated y axis.
			lifeSprite.scale = new Vector3(lifeRayWidthScale  * (1 + lifeRayWidthVariation  * Random.Range(-1f, 1f)),
				                           lifeRayLengthScale * (1 + lifeRayLengthVariation * Random.Range(-1f, 1f)),
				                           1);
		}
	}

	/// <summary>
	/// Draws one ice spike from source to target and then iceStartSegments finger spikes, each from
	/// a jittered point near the target back to a random point along the main spike.
	/// </summary>
	public void ActivateShield(Vector3 sourcePosition, Vector3 targetPosition) {
		// Main spike
		tk2dAnimatedSprite sprite = SpriteBase.CreateAnimSprite(magicSpritePrefab, "IceA",
			                                                    Vector3.zero, Quaternion.identity, 1.0f, Color.white);

		SpriteBase.SetEndPoints(sprite, 
		                        sourcePosition,
		                        targetPosition,
		                        0,
		                        iceOvershootLength, // Overshoot
		                        true,
		                        iceWidth);
		
		sprite.FlipY = true;

		// Spikes send into enemy:
		for (int i = 0; i < iceStartSegments; i++) {
			sprite = SpriteBase.CreateAnimSprite(magicSpritePrefab, "IceA",
				                                 Vector3.zero, Quaternion.identity, 1.0f, Color.white);

			// Start factor ranges over 0.3..0.9 of the way from source to target.
			float startLerpFactor = 0.6f + 0.3f * Random.Range(-1f, 1f);
			Vector3 startPosition = Vector3.Lerp(sourcePosition, targetPosition, startLerpFactor);
			Vector3 jitterOffset = new Vector3(iceSegmentJitter * Random.Range(-0.5f, 0.5f),
				                               iceSegmentJitter * Random.Range(-0.5f, 0.5f),
				                               0);

			// The end point keeps the target's jittered x and y, but its z is moved to the
			// source's depth plus effectOffsetZ.
			Vector3 endPosition = targetPosition + jitterOffset;
			endPosition.z = sourcePosition.z + effectOffsetZ;

			// End points are passed as (near target, along the spike), so each finger runs back
			// toward the caster.
			SpriteBase.SetEndPoints(sprite, 
			                        endPosition,
			                        startPosition,
			                        0,
			                        iceOvershootLength,	// Overshoot
			                        true,
			                        iceFingerWidth * (1 + iceWidthVariation * Random.Range(-0.5f, 0.5f)));	// + randomization
			
			sprite.FlipY = true;
		}
	}

	/// <summary>
	/// Spawns electricArcCount sparks, each at a randomly chosen target; the same target can be
	/// picked more than once.
	/// </summary>
	IEnumerator ShockButton(Vector3[] targetPositions) {
		for (int i = 0; i < electricArcCount; i++) {
			int buttonIndex = Random.Range(0, targetPositions.Length);
			// The same sector spread as the life rays: arc i gets a random angle inside the i-th
			// equal slice of 360°.
			Quaternion rotateBy = Quaternion.Euler(0, 0, 360 * (i + Random.value) / electricArcCount);

			Vector3 targetPosition = targetPositions[buttonIndex] +
				new Vector3(0, 0, effectOffsetZ);

			SpriteBase.CreateAnimSprite(magicSpritePrefab, "ElectricB", targetPosition,
				                        rotateBy,
				                        1.0f + shockScaleVariation * Random.Range(-1f, 1f), Color.white);

			// Waits a random 0..electricDelay seconds between sparks.
			yield return new WaitForSeconds(electricDelay * Random.value);
		}
	}

	/// <summary>
	/// Runs ShockButton alongside this coroutine, then draws one arc between the source and each
	/// target in turn, pausing a random 0..electricDelay seconds after each.
	/// </summary>
	public IEnumerator ActivateElectric(Vector3 sourcePosition, Vector3[] targetPositions) {
		StartCoroutine(ShockButton(targetPositions));

		for (int buttonIndex = 0; buttonIndex < targetPositions.Length; buttonIndex++) {
			tk2dAnimatedSprite sprite = SpriteBase.CreateAnimSprite(magicSpritePrefab, "ElectricB",
				                                                    Vector3.zero, Quaternion.identity, 1.0f, Color.white);

			// Moves the target onto the source's z plane so the arc lies flat at the caster's
			// depth.
			Vector3 targetPos = SpriteBase.ProjectPointToPlane(targetPositions[buttonIndex], sourcePosition.z);
			Vector3 p0, p1;
			// A coin flip decides which end the arc starts from.
			if (Random.value < 0.5f) {
				p0 = targetPos;
				p1 = sourcePosition;
			} else {
				p1 = targetPos;
				p0 = sourcePosition;
			}
			SpriteBase.SetEndPoints(sprite, 
				                    p0,
				                    p1,
				                    0,
				                    0,
				                    true, // Randomize order
				                    electricWidth);

			yield return new WaitForSeconds(electricDelay * Random.value);
		}
	}

	/// <summary>
	/// Picks a sprite clip for the magic color, then scatters rotated, scaled sprites along the
	/// line from source to target with random pauses between them.
	/// </summary>
	public IEnumerator ShootMagic(MagicColor magicColor, Vector3 sourcePosition, Vector3 targetPosition) {
		string clipName;
		switch (magicColor) {
			case MagicColor.Red:	clipName = "FlameletC"; break;
			case MagicColor.Green:	clipName = "LifeLeafA"; break;
			case MagicColor.Yellow:	clipName = "ElectricB"; break;
			case MagicColor.Blue:	clipName = "IceA"; break;
			default:				clipName = string.Empty; break;
		}

		Vector3 shootDir = targetPosition - sourcePosition;
		float shootLength = shootDir.magnitude;
		// Truncated to an int; a distance under 1/shootDensity (10 by default) gives 0, so the
		// loop is skipped and the sparks still burst.
		int shootCount = (int)(shootLength * shootDensity);

		float angleBase = SpriteBase.GetZRotationFromXYDir(shootDir);

		for (int i = 0; i < shootCount; i++) {
			// Stratified along the line: sprite i lands at a random point inside the i-th equal
			// segment.
			float shootT = (i + Random.value) / shootCount;
			Vector3 shootPos = Vector3.Lerp(sourcePosition, targetPosition, shootT);
			shootPos.z += effectOffsetZ;

			// angleBase follows the shot direction; the variation is added around it.
			Quaternion rotateBy = Quaternion.Euler(0, 0, angleBase + shootAngleVariation * Random.Range(-0.5f, 0.5f));

			SpriteBase.CreateAnimSprite(magicSpritePrefab, clipName, shootPos,
				                        rotateBy,
				                        1.0f + shootScaleVariation * Random.Range(-1f, 1f), Color.white);

			yield return new WaitForSeconds(shootDelay * Random.value);
		}
		// Runs only after the last sprite's wait, so the burst marks the end of the trail.
		Singleton<MagicFightManager>.Instance.EnergyBeam.BurstSparks();
	}
}
