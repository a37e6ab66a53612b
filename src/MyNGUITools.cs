using UnityEngine;

/// NGUI helpers of the game.
public static class MyNGUITools {
	/// Puts a UI panel and all its children on the given layer.
	public static void StartSingleton(Transform panel, int layer) {
		panel.gameObject.layer = layer;
		for (int i = 0; i < panel.childCount; i++) {
			StartSingleton(panel.GetChild(i), layer);
		}
	}
}
