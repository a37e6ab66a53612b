/*
 * Parents objects spawned at run time under one lazily made Dynamic object, and can destroy a
 * sprite when its animation completes.
 */
using UnityEngine;

/// <summary>
/// Scene manager: frame rate target and one parent object for everything spawned at run time.
/// </summary>
public class GameManager : Singleton<GameManager> {
	public int targetFrameRate = 60;

	private Transform dynamicParent;

	private Transform DynamicParent {
		get {
			// Unity's null check is also true after a destroy, so a destroyed parent is made anew.
			if (dynamicParent == null) {
				dynamicParent = new GameObject("Dynamic").transform;
			}
			return dynamicParent;
		}
	}

	public override GameObject InstantiateDynamic(GameObject original) {
		GameObject go = (GameObject)Instantiate(original);
		go.transform.parent = DynamicParent;
		return go;
	}

	public override GameObject InstantiateDynamic(GameObject original, Vector3 position, Quaternion quaternion) {
		GameObject go = (GameObject)Instantiate(original, position, quaternion);
		go.transform.parent = DynamicParent;
		return go;
	}

	/// <summary>
	/// Fits the tk2dAnimatedSprite completion signature, so an effect removes its whole object when
	/// its clip ends.
	/// </summary>
	public static void SpriteAnimComplete(tk2dAnimatedSprite sprite, int clipId) {
		Destroy(sprite.gameObject);
	}
}
