/*
 * Gives each particle its own animated flamelet sprite, spawned at birth from the fire's prefab,
 * scaled by 30 times the fire's flamelet size, half the particle size and a random factor of 0.5
 * to 1.2. Each step moves it to the particle and turns it with the velocity; death destroys it.
 */
using System;
using UnityEngine;

public class FlameletParticle : MagicParticle {

	GameObject go;

	public override void Birth ()
	{
		Fire fire = (Fire)psystem.data;
		// Atan2 gives the velocity's angle from +x; subtracting 90 degrees turns the sprite so its
		// +y axis points along the velocity.
		float rz = (Mathf.Atan2(velocity.y, velocity.x) - Mathf.PI / 2.0f) * Mathf.Rad2Deg;
		Quaternion quat = Quaternion.AngleAxis(rz, new Vector3(0.0f, 0.0f, 1.0f));
		go = Singleton<GameManager>.Instance.InstantiateDynamic(fire.flameletSpritePrefab, position, quat);
		float adjSize = fire.flameletSize * 0.5f * size * (UnityEngine.Random.value * 0.7f + 0.5f);
		go.GetComponent<tk2dAnimatedSprite>().scale = 30.0f * new Vector3(adjSize, adjSize, adjSize);
	}

	public override void Step (float dt)
	{
		base.Step(dt);
		float rz = (Mathf.Atan2(velocity.y, velocity.x) - Mathf.PI / 2.0f) * Mathf.Rad2Deg;
		go.transform.localPosition = position;
		go.transform.localRotation = Quaternion.AngleAxis(rz, new Vector3(0.0f, 0.0f, 1.0f));
	}

	public override void Death ()
	{
		GameManager.Destroy(go);
	}
}
