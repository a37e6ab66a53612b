using UnityEngine;

/// <summary>
/// A spell gem tinted in its magic's colour; it charges to chargeMax over chargeDuration, and a tap
/// on a charged gem of a player-controlled character casts it.
/// </summary>
public class SpellGemButton : MonoBehaviourBase {
	public float chargeDuration = 3f;	// seconds from empty to full
	public float chargeMax = 1f;

	MagicColor magicColor;
	float charge;

	public MagicColor MagicColor {
		get {
			return magicColor;
		}
		set {
			magicColor = value;
			GetComponent<tk2dSprite>().color = SingletonPersistent<Constants>.Instance.GetMagicColor(magicColor);
		}
	}

	public bool IsCharged {
		get {
			return charge >= chargeMax;
		}
	}

	/// <summary>
	/// Returns the charge gathered and starts charging again from empty.
	/// </summary>
	public float ActivateSpell() {
		float spent = charge;
		charge = 0f;
		return spent;
	}

	void Update() {
		charge = Mathf.Min(chargeMax, charge + chargeMax * Time.deltaTime / chargeDuration);
	}

	void OnEnable() {
		EasyTouch.On_SimpleTap += On_Tap;
	}

	void OnDisable() {
		EasyTouch.On_SimpleTap -= On_Tap;
	}

	void On_Tap(Gesture gesture) {
		if (gesture.pickObject != gameObject || !IsCharged) {
			return;
		}
		foreach (DuelCharacter character in FindObjectsOfType(typeof(DuelCharacter))) {
			if (character.isPlayerControlled && System.Array.IndexOf(character.buttons, this) >= 0) {
				character.Attack(ActivateSpell());
				character.MagicColorId = magicColor;
				return;
			}
		}
	}
}
