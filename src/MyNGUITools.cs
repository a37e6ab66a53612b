using UnityEngine;

/// <summary>
/// NGUI helpers of the game.
/// </summary>
public static class MyNGUITools {
	/// <summary>
	/// Puts a UI panel and all its children on the given layer.
	/// </summary>
	public static void StartSingleton(Transform panel, int layer) {
		panel.gameObject.layer = layer;
		for (int i = 0; i < panel.childCount; i++) {
			StartSingleton(panel.GetChild(i), layer);
		}
	}
}
