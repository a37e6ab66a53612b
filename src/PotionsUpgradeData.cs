/*
 * A singleton that holds one upgrade data component for each potion kind. Its Start deactivates
 * its own object.
 */
using UnityEngine;

public class PotionsUpgradeData : Singleton<PotionsUpgradeData> {

	public PotionUpgradeData eyePotion;

	public PotionUpgradeData reviveWeakPotion;
	public PotionUpgradeData reviveStrongPotion;

	
	public PotionUpgradeData noTimerPotion;

	// Use this for initialization
	void Start () {

		gameObject.SetActive(false);


	}

	
	/// <summary>
	/// Vision, ReviveStrong and NoTimer map to fields; any other type logs an error and returns
	/// null, so callers must handle null.
	/// </summary>
	PotionUpgradeData GetPotionUpgradeData(PotionType potionType) {
		switch (potionType) {
			case PotionType.Vision :
				return eyePotion;
			case PotionType.ReviveStrong :
				return reviveStrongPotion;
			case PotionType.NoTimer :
				return noTimerPotion;
			default :
				Debug.LogError("Getting Potion upgrade for undefined type " + potionType);
				return null;
		}
	}
}
