// Stand-in for NGUI's NGUITools helpers (NGUI is not here).
using UnityEngine;

public static class NGUITools {
	/// The first T on the object or one of its parents, else null.
	public static T FindInParents<T>(GameObject go) where T : Component {
		for (Transform t = go != null ? go.transform : null; t != null; t = t.parent) {
			T found = t.GetComponent<T>();
			if (found != null) {
				return found;
			}
		}
		return null;
	}

	/// Gives the object a BoxCollider unless it has one.
	public static BoxCollider AddWidgetCollider(GameObject go) {
		BoxCollider box = go.GetComponent<BoxCollider>();
		return box != null ? box : go.AddComponent<BoxCollider>();
	}

	/// An instance of prefab under parent, local transform reset, on the parent's layer.
	public static GameObject AddChild(GameObject parent, GameObject prefab) {
		GameObject go = (GameObject)Object.Instantiate(prefab);
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
		return go;
	}
}
