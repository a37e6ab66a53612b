/*
 * Extends GrowingSegment with an empty per-frame Update and no other members.
 */
using UnityEngine;

public class BonusLifeSegment : GrowingSegment {
	#region Init

	void Update() {
	}

	#endregion
}
