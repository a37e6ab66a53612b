/*
 * Ties a CharBase to the duel. It tracks the character's magic color and pushes it to its side of
 * the shared EnergyBeam. It owns an ice shield object that, while shieldTimer is positive, follows
 * the beam's middle and cuts incoming attack charge. It also sends outgoing attacks to
 * MagicFightManager. Start spawns the shield hidden, StartFight resets stamina and applies
 * startMagicColor, and EndFight plays win or defeat and hides the shield. The ShootMagic coroutine
 * starts the cast animation, waits a delay scaled by PlaySpeed, then shoots toward the beam's
 * middle through ShootMagicController. EnergyBeam has to be assigned before the color changes, or
 * the update only logs a warning.
 */
using UnityEngine;
using System.Collections;

public class DuelCharacter : MonoBehaviourBase {
	public CharBase character;
	public FightSide side;

	public MagicColor startMagicColor;

	private MagicColor magicColorId;
	private Color energyBeamColor;

	public bool isPlayerControlled;
	private bool isFighting;

	public SpellGemButton[] buttons;

	private EnergyBeam energyBeam;

	public GameObject spellGemButtonPrefab;

	public GameObject shieldPrefab;
	GameObject shieldGo;
	float shieldTimer;

	public float castAgainAnimShootDelay = 0.2f;		// seconds before cast clip starts to shoot; affected by PlaySpeed
	public float castReviveAnimShootDelay = 0.5f;		// "
	public float shootTime = 0.3f;						// seconds; affected by PlaySpeed
	public float magicChargeMultiplier = 1;
	public float bonusPerfectTime = 0.5f;
	public int bonusFireShotCount = 4;
	public float bonusFireAttackCharge = 0.5f;
	public float shieldDuration = 5;	// seconds
	public float shieldBlockRatio = 0.5f;
	public float electricGemChargeSeconds = 2;
	public Vector3 copyButtonSpacing = new Vector3(0, -5, 0);

	public MagicColor MagicColorId {
		get {
			return magicColorId;
		}
		set {
			magicColorId = value;
			energyBeamColor = SingletonPersistent<Constants>.Instance.GetMagicColor(magicColorId);
			EnergyBeamUpdate();
		}
	}

	public Color EnergyBeamColor {
		set {
			energyBeamColor = value;
			EnergyBeamUpdate();
		}
	}

	/// <summary>
	/// Assigned from outside; EnergyBeamUpdate, ShootMagic and ShieldUpdate all read it.
	/// </summary>
	public EnergyBeam EnergyBeam {
		set {
			energyBeam = value;
		}
	}

	void Start () {
		shieldGo = Singleton<GameManager>.Instance.InstantiateDynamic(shieldPrefab);
		IceShield iceShield = shieldGo.GetComponent<IceShield>();
		// The shield's base rotation depends on the side: -90 on the left, 90 on the right.
		iceShield.rotationBase = side == FightSide.Left ? -90 : 90;
		shieldGo.SetActive(false);

		isFighting = false;
	}

	/// <summary>
	/// Replaces the button array with new instances that copy each source button's color and charge
	/// settings, stacked from this character's position by i * copyButtonSpacing; with the default,
	/// button 2 sits 10 units below.
	/// </summary>
	public void CopyButtons(DuelCharacter sourceChar) {
		buttons = new SpellGemButton[sourceChar.buttons.Length];
		for (int i = 0; i < sourceChar.buttons.Length; i++) {
			SpellGemButton sourceButton = sourceChar.buttons[i];
			SpellGemButton newButton = Singleton<GameManager>.Instance.InstantiateDynamic(spellGemButtonPrefab).GetComponent<SpellGemButton>();
			buttons[i] = newButton;
			newButton.MagicColor = sourceButton.MagicColor;
			newButton.chargeDuration = sourceButton.chargeDuration;
			newButton.chargeMax = sourceButton.chargeMax;

			// Position
			Transform buttonTransform = buttons[i].transform;
			buttonTransform.position = character.transform.position + i * copyButtonSpacing;
		}
	}

	public void GetHit() {
		character.HitWhileCasting();
	}

	public void CastAgain(bool revive) {
		character.CastAgain(revive);
	}

	/// <summary>
	/// Delays are divided by PlaySpeed, so at speed 2 the default 0.2 s cast delay becomes 0.1 s.
	/// </summary>
	public float GetShootDelay(bool doRevive) {
		if (doRevive) {
			return castReviveAnimShootDelay / character.PlaySpeed;
		} else {
			return castAgainAnimShootDelay / character.PlaySpeed;
		}
	}

	/// <summary>
	/// The animation starts first and the shot waits out the shoot delay so that it lines up with
	/// the cast; the swish sound plays only on the left side.
	/// </summary>
	public IEnumerator ShootMagic(bool revive) {
		character.CastAgain(revive);
		
		float shootTimeLocal = shootTime / character.PlaySpeed;

		yield return new WaitForSeconds(GetShootDelay(revive));

		if (side == FightSide.Right) {
		} else {
			AudioController.Play("FightSwish");
		}
		
		// The shot is chosen by the current magic color; any color without a case shoots nothing.
		switch(magicColorId) {
			case MagicColor.Red: Singleton<ShootMagicController>.Instance.ShootFire(character.MagicSourceTransform, energyBeam.Middle, shootTimeLocal); break;
			case MagicColor.Green: Singleton<ShootMagicController>.Instance.ShootLife(character.MagicSourceTransform, energyBeam.Middle, shootTimeLocal); break;
			case MagicColor.Yellow: Singleton<ShootMagicController>.Instance.ShootElectricity(character.MagicSourceTransform, energyBeam.Middle, shootTimeLocal); break;
			case MagicColor.Blue: Singleton<ShootMagicController>.Instance.ShootIce(character.MagicSourceTransform, energyBeam.Middle, shootTimeLocal); break;
			case MagicColor.Gray: Singleton<ShootMagicController>.Instance.ShootAsh(character.MagicSourceTransform, energyBeam.Middle, shootTimeLocal); break;
		}
	}

	/// <summary>
	/// Writes to LeftColor or RightColor depending on which side this character fights on.
	/// </summary>
	void EnergyBeamUpdate() {
		if (energyBeam != null) {
			if (side == FightSide.Left) {
				energyBeam.LeftColor = energyBeamColor;
			} else {
				energyBeam.RightColor = energyBeamColor;
			}
		} else {
			Debug.LogWarning("energyBeam is null, skipping update");
		}
	}

	public void StartFight(DuelCharacterAI ai) {
		character.StaminaReset();

		isFighting = true;

		MagicColorId = startMagicColor;
	}

	public void EndFight(bool win) {
		if (win) {
			character.PlayAction(CharBase.Action.Win);
		} else {
			character.PlayAction(CharBase.Action.Defeat);
		}

		shieldGo.SetActive(false);
		isFighting = false;
	}

	/// <summary>
	/// Scales charge by magicChargeMultiplier before MagicFightManager handles it.
	/// </summary>
	public void Attack(float charge) {
		Singleton<MagicFightManager>.Instance.ProcessAttack(this, charge * magicChargeMultiplier);
	}

	/// <summary>
	/// Each fire bonus shot attacks with the fixed bonusFireAttackCharge, which Attack then scales.
	/// </summary>
	public void BonusFireAttack(float fraction) {
		Attack(bonusFireAttackCharge);
	}

	/// <summary>
	/// Scales incoming charge while the shield is up; with ratio 0.5, a charge of 1.0 becomes 0.5,
	/// and a ratio of 1 blocks all of it.
	/// </summary>
	public float ProcessAttack(float magicAttackCharge) {
		if (shieldTimer > 0) {
			magicAttackCharge *= 1 - shieldBlockRatio;
		}
		return magicAttackCharge;
	}

	/// <summary>
	/// The timer keeps counting down below zero, and the shield is hidden on every frame once it
	/// has run out.
	/// </summary>
	void ShieldUpdate() {
		shieldTimer -= Time.deltaTime;
		if (shieldTimer > 0) {
			shieldGo.transform.localPosition = energyBeam.Middle.position;
		} else {
			shieldGo.SetActive(false);
		}
	}

	void Update () {
		if (isFighting) {
			ShieldUpdate();
		}
	}

	public void SetActive(bool active) {
		if (character != null) {
			character.SetActive(active);
		}
	}
}
