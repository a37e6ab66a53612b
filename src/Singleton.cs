using UnityEngine;

/// <summary>
/// Scene singleton: the cached instance, else the scene's object of type T.
/// </summary>
public class Singleton<T> : MonoBehaviourBase where T : MonoBehaviourBase {
	protected static T instance;

	public static T Instance {
		get {
			if (instance == null) {
				Object[] objs = FindObjectsOfType(typeof(T), true);
				instance = objs.Length > 0 ? (T)objs[0] : null;
			}
			return instance;
		}
	}

	// Cached on Awake too, so a singleton that hides itself later is still reached.
	protected void Awake() {
		if (instance == null) {
			instance = (T)(object)this;
		}
	}

	public static bool HasInstance { get { return Instance != null; } }
}
