using UnityEngine;

/// <summary>
/// Singleton kept across scene loads; made on a new object when the scene has none.
/// </summary>
public class SingletonPersistent<T> : MonoBehaviourBase where T : MonoBehaviourBase {
	protected static T instance;

	public static T Instance {
		get {
			if (instance == null) {
				Object[] objs = FindObjectsOfType(typeof(T));
				// AddComponent runs Awake, which may set instance itself.
				T found = objs.Length > 0 ? (T)objs[0] : new GameObject(typeof(T).Name).AddComponent<T>();
				instance = found;
				DontDestroyOnLoad(found.gameObject);
			}
			return instance;
		}
	}
}
