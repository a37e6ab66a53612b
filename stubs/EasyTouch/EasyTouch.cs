// Stand-in for the EasyTouch touch-input plug-in (EasyTouch is not here): the host raises the gestures.
using UnityEngine;

/// A touch gesture: its screen position and the object under it.
public class Gesture {
	public Vector2 position;
	public GameObject pickObject;
}

public static class EasyTouch {
	public delegate void GestureHandler(Gesture gesture);
	public static event GestureHandler On_Drag;
	public static event GestureHandler On_SimpleTap;

	static EasyTouch() {
		Host.OnReset += () => { On_Drag = null; On_SimpleTap = null; };
	}

	/// The camera touches are seen through: the main camera.
	public static Camera GetCamera() {
		return Camera.main;
	}

	/// Host side: a tap; with no pickObject given, the collider hit under the position is picked.
	public static void RaiseSimpleTap(Gesture gesture) {
		RaycastHit hit;
		Camera cam = GetCamera();
		if (gesture.pickObject == null && cam != null && Physics.Raycast(cam.ScreenPointToRay(gesture.position), out hit)) {
			gesture.pickObject = hit.collider.gameObject;
		}
		On_SimpleTap?.Invoke(gesture);
	}

	/// Host side: one drag step at the gesture's position.
	public static void RaiseDrag(Gesture gesture) {
		On_Drag?.Invoke(gesture);
	}
}
