using UnityEngine;

/// <summary>
/// On a scroll view: the page shown is read from and set by its position, one pageWidth a page.
/// </summary>
public class UISnapPageContents : MonoBehaviourBase {
	public UIGrid grid;
	public float pageWidth = 1024f;

	private int PageCount { get { return grid.transform.childCount; } }

	public int Page {
		get { return Mathf.Clamp(Mathf.RoundToInt(-transform.localPosition.x / pageWidth), 0, Mathf.Max(PageCount - 1, 0)); }
		set {
			int page = Mathf.Clamp(value, 0, Mathf.Max(PageCount - 1, 0));
			Vector3 position = transform.localPosition;
			position.x = -page * pageWidth;
			transform.localPosition = position;
		}
	}
}
