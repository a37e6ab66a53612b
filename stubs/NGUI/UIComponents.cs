// Stand-in for the NGUI UI library's grid, scroll view and toggle (NGUI is not here; no drawing).
using UnityEngine;

/// The page grid: its children are the pages.
public class UIGrid : MonoBehaviour {
}

/// A draggable panel; the game only finds it and adds a collider.
public class UIScrollView : MonoBehaviour {
}

/// A check box; turning one of a group (non-zero) on turns the live others of that group off.
public class UIToggle : MonoBehaviour {
	public int group = 0;
	bool isOn;

	public bool value {
		get { return isOn; }
		set {
			isOn = value;
			if (!value || group == 0) {
				return;
			}
			foreach (Object o in FindObjectsOfType(typeof(UIToggle))) {
				UIToggle other = (UIToggle)o;
				if (other != this && other.group == group) {
					other.isOn = false;
				}
			}
		}
	}
}
