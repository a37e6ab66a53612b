/*
 * Shows a spinning coin or heart pickup that lives for aliveDuration seconds, with a glow that
 * shrinks as its timer runs out and occasional magic sprites emitted around it. Activate stores a
 * touch callback, sets the sprite for the bonus type, plays a reveal and draws a beam from a
 * source point to the pickup. Touch events are subscribed in OnEnable and removed in OnDisable and
 * OnDestroy. A tap on the object, or a drag whose ray hits it on the spell-button layer, calls the
 * callback. When the timer reaches zero, or when Finish is called, it plays an unreveal and
 * destroys itself once.
 */
using UnityEngine;

public class DropBonus : SpriteBase {
	public enum BonusType {
		Coin,
		Heart
	}

	public delegate void OnTouchDelegate(DropBonus dropBonus);

	public BonusType bonusType;
	
	private float aliveTimer;
	public float aliveDuration = 4;
	/// <summary>
	/// Applied per second, since Update compares it against Random.value scaled by deltaTime; 0.1
	/// gives about one emission every 10 seconds.
	/// </summary>
	public float magicEmitChance = 0.1f; // 1 every 10s

	public GameObject magicSpritePrefab;
	public GameObject monoMagicSpritePrefab;
	public float magicOffsetZ = 1;
	public float rotationSpeed = 180;
	public float fireScale = 1;
	public float lifeScale = 1.25f;
	public float electricScale = 0.75f;
	public float iceScale = 0.6f;
	public float emitRadius = 3;
	/// <summary>
	/// Multiplies emitRadius, so it sets the sign of the emit offset along the rotated y axis.
	/// </summary>
	private float emitDirection = 1;

	tk2dSpriteAnimationClip animClip;
	float typeScale;

	public tk2dSprite glowSprite;

	public float glowMaxScale = 100;
	public float glowMinScale = 0;
	public float glowSizzleVariation = 0.3f;

	public float bonusActivateLineWidth = 20;

	public float revealScale = 2;
	public float unRevealDuration = 0.3f;

	private bool isFinished;

	private MagicColor magicColorId;
	private Color color;

	private OnTouchDelegate onTouchCallback;

	public BonusType BonusTypeProperty {
		get {
			return bonusType;
		}
	}

	/// <summary>
	/// Setting the color needs glowSprite assigned; it recolors the glow and sets the tint that
	/// later reveal and beam sprites use.
	/// </summary>
	public MagicColor MagicColor {
		get {
			return magicColorId;
		}
		set {
			magicColorId = value;
			color = SingletonPersistent<Constants>.Instance.GetMagicColor(magicColorId);
			glowSprite.color = color;
			UpdateAnimClip();
		}
	}

	void Start () {
		aliveTimer = aliveDuration;
		isFinished = false;

		UpdateAnimClip();
	}

	void OnEnable() {
		EasyTouch.On_Drag += On_Drag;
		EasyTouch.On_SimpleTap += On_Tap;
	}

	private void UnsubscribeEvent() {
		EasyTouch.On_Drag -= On_Drag;
		EasyTouch.On_SimpleTap -= On_Tap;
	}

	void OnDisable() {
		UnsubscribeEvent();
	}

	/// <summary>
	/// The callback is cleared so that the destroyed pickup keeps no reference to its owner.
	/// </summary>
	void OnDestroy() {
		UnsubscribeEvent();
		onTouchCallback = null;
	}

	/// <summary>
	/// Only counts a tap whose picked object is this pickup.
	/// </summary>
	void On_Tap(Gesture gesture) {
		if (gesture.pickObject != gameObject) {
			return;
		}
		if (onTouchCallback != null) {
			onTouchCallback(this);
		}
	}
	
	/// <summary>
	/// Raycasts the drag point against the spell-button layer up to 10000 units; since this runs on
	/// every drag event, the callback can fire repeatedly while a finger drags over the pickup.
	/// </summary>
	void On_Drag(Gesture gesture) {
		Camera touchCamera = EasyTouch.GetCamera();
		Ray ray = touchCamera.ScreenPointToRay(new Vector3(gesture.position.x, gesture.position.y, 0));
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 10000, SingletonPersistent<Constants>.Instance.SpellButtonLayerMask)) {
			GameObject go = hit.collider.gameObject;
			if (go == gameObject && onTouchCallback != null) {
				onTouchCallback(this);
			}
		}
	}

	/// <summary>
	/// Caches the clip and scale that EmitMagic plays.
	/// </summary>
	void UpdateAnimClip() {
		tk2dAnimatedSprite spriteAnim = magicSpritePrefab.GetComponent<tk2dAnimatedSprite>();

		animClip = spriteAnim.GetClipByName("ElectricB");
		typeScale = fireScale;
	}

	/// <summary>
	/// The callback is stored first, and the reveal uses the color set before this call. Bonus
	/// types other than Coin and Heart leave the sprite unchanged.
	/// </summary>
	public void Activate(Vector3 sourcePosition, BonusType bType, OnTouchDelegate onTouch) {
		onTouchCallback = onTouch;

		EmitReveal(true);

		bonusType = bType;
		// Update sprite
		switch(bonusType) {
			case BonusType.Coin:
				Sprite.SetSprite(Sprite.GetSpriteIdByName("Coin"));
				break;
			case BonusType.Heart:
				Sprite.SetSprite(Sprite.GetSpriteIdByName("Heart"));
				break;
		}

		Vector3 myPos = transform.position;
		// The source is projected onto this pickup's z plane so the beam lies flat at its depth.
		Vector3 startPos = SpriteBase.ProjectPointToPlane(sourcePosition, myPos.z);

		tk2dAnimatedSprite sprite = SpriteBase.CreateAnimSprite(monoMagicSpritePrefab, "QuickBeamA", Vector3.zero, Quaternion.identity, 1.0f, color);

		SpriteBase.SetEndPoints(sprite, 
			                    startPos,
			                    myPos,
			                    0,
			                    0,
			                    true,
			                    bonusActivateLineWidth);
	}

	void EmitMagic() {
		// Random position, default 3 units away
		Quaternion rotateBy = GetRandomZRotation();
		// Rotating (0, emitRadius, 0) places the sprite emitRadius units from the center in a
		// random direction, and the sprite takes the same rotation.
		Vector3 rotatedPos = rotateBy * new Vector3(0, emitDirection * emitRadius, 0);

		// Created with no clip name, then stopped and restarted on the cached clip.
		tk2dAnimatedSprite sprite = SpriteBase.CreateAnimSprite(magicSpritePrefab, null, transform.position + new Vector3(0, 0, magicOffsetZ) + rotatedPos,
			                                         rotateBy, typeScale, Color.white);
		sprite.Stop();
		sprite.Play(animClip, 0);
	}

	void EmitReveal(bool show) {
		string animClipName = show ? "RevealA" : "UnrevealA";

		SpriteBase.CreateAnimSprite(monoMagicSpritePrefab, animClipName, transform.position + new Vector3(0, 0, magicOffsetZ),
			                        GetRandomZRotation(), revealScale, color);
	}

	/// <summary>
	/// The isFinished guard keeps a second call from spawning another unreveal or destroying the
	/// object twice.
	/// </summary>
	public void Finish() {
		if (!isFinished) {
			EmitReveal(false);
			isFinished = true;
			GameManager.Destroy(gameObject);
		}
	}

	void Update () {
		if (Random.value < magicEmitChance * Time.deltaTime) {
			EmitMagic();
		}

		// Update glow size
		float glowScale = Mathf.Lerp(glowMinScale, glowMaxScale, aliveTimer / aliveDuration);
		float glowScaleFactor = glowScale * (1 + glowSizzleVariation * Random.Range(-0.5f, 0.5f));
		glowSprite.scale = new Vector3(glowScaleFactor,
			                           glowScaleFactor,
			                           glowScaleFactor);

		// Rotate
		transform.Rotate(0, 0, rotationSpeed * Time.deltaTime);

		// Finish runs on the frame the timer first reaches zero or below.
		aliveTimer -= Time.deltaTime;
		if (aliveTimer <= 0) {
			Finish();
		}
	}
}
