/*
 * Holds one potion upgrade's purchase message, count and value on a component.
 */
using UnityEngine;

public class PotionUpgradeData : MonoBehaviourBase {
	public string purchaseMessage;
	public int upgradeCount;
	public int upgradeValue;

	public string GetPurchaseMessage() {
		return purchaseMessage;
	}

}
