using UnityEngine;

/// <summary>
/// Holds the scene's run-time lights under its own object.
/// </summary>
public class LightManager : Singleton<LightManager> {
	public Transform LightParent {
		get {
			return transform;
		}
	}
}
