using UnityEngine;

/// <summary>
/// Runs the duel: starts both characters on the energy beam, turns attacks into beam pushes, and
/// ends the fight when the beam's middle reaches one side's end.
/// </summary>
public class MagicFightManager : Singleton<MagicFightManager> {
	public EnergyBeam energyBeam;
	public float paramPerCharge = 0.1f;	// beam fraction one unit of charge pushes
	public float paramLimit = 0.05f;	// the beam's param is kept within [limit, 1 - limit]; reaching one ends the fight

	DuelCharacter left;
	DuelCharacter right;
	bool isFighting;

	public EnergyBeam EnergyBeam {
		get {
			return energyBeam;
		}
	}

	public bool IsFighting {
		get {
			return isFighting;
		}
	}

	void Start() {
		foreach (DuelCharacter character in FindObjectsOfType(typeof(DuelCharacter))) {
			if (character.side == FightSide.Left) {
				left = character;
			} else {
				right = character;
			}
			character.EnergyBeam = energyBeam;
		}
		energyBeam.SetActive(true);

		isFighting = true;
		StartFight(left, right);
		StartFight(right, left);
	}

	void StartFight(DuelCharacter character, DuelCharacter opponent) {
		DuelCharacterAI ai = null;
		if (!character.isPlayerControlled) {
			ai = character.GetComponent<DuelCharacterAI>();
			if (character.buttons.Length == 0) {
				character.CopyButtons(opponent);
			}
		}
		character.StartFight(ai);
		if (ai != null) {
			ai.StartFight(character);
		}
	}

	public void ProcessAttack(DuelCharacter attacker, float charge) {
		if (!isFighting) {
			return;
		}
		DuelCharacter defender = attacker == left ? right : left;
		charge = defender.ProcessAttack(charge);
		defender.GetHit();
		energyBeam.AddShot(attacker.side, charge);
		attacker.StartCoroutine(attacker.ShootMagic(false));

		// param is the left side's share, so a left attack pushes it up toward the right end.
		bool fromLeft = attacker.side == FightSide.Left;
		float defenderEnd = fromLeft ? 1f - paramLimit : paramLimit;
		float param = energyBeam.param + (fromLeft ? charge : -charge) * paramPerCharge;
		energyBeam.param = Mathf.Clamp(param, paramLimit, 1f - paramLimit);
		if (fromLeft ? param >= defenderEnd - 0.0001f : param <= defenderEnd + 0.0001f) {
			Debug.Log("Fight won by the " + attacker.side + " side");
			isFighting = false;
			attacker.EndFight(true);
			defender.EndFight(false);
		}
	}
}
