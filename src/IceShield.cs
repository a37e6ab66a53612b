/*
 * Each frame, with chance emitRate, spawns an ice sprite at the offset position, rotated
 * rotationBase ± half of rotationVariation and slightly scaled. The chance is per frame, so at 60
 * fps the default 0.1 gives about 6 sprites per second.
 */
using UnityEngine;

public class IceShield : MonoBehaviourBase {
	public GameObject magicSpritePrefab;
	public GameObject spritePrefab;
	public Vector3 positionOffset;
	public float emitRate = 0.1f;
	public float scaleVariation = 0.05f;
	public float scaleBase = 1;
	public float rotationBase = -90f;
	public float rotationVariation = 75;

	void Update () {
		if (Random.value < emitRate) {
			SpriteBase.CreateAnimSprite(spritePrefab, "IceShieldC", transform.position + positionOffset,
				                                        Quaternion.Euler(0, 0, rotationBase + rotationVariation * Random.Range(-0.5f, 0.5f)), scaleBase * (1 + scaleVariation * Random.Range(-0.5f, 0.5f)),
					Color.white);
		}
	}
}
