/*
 * Spawns animated flare sprites around this object, tinted with a magic colour multiplied by
 * colorIntensity. Activate moves the object, draws a beam from the source point and bursts a ring
 * of flares. Update then keeps emitting single flares at emitRate per second, stepping their angle
 * round the circle. Start computes the colour once and is called on demand by Activate and
 * SetActive, so the colour is set before any flare is created.
 */
using UnityEngine;
using Holoville.HOTween;

public class FlashHint : MonoBehaviourBase {
	#region Members/Tweaks
	
	public float emitRate = 5f;
	public float emitScaleMin = 0.5f;
	public float emitScaleMax = 1.2f;

	public float emitOffsetY = 2f;
	public float emitOffsetZ = -1f;
	
	public float emitRotationStepMin = 30f;
	public float emitRotationStepMax = 40f;
	
	public GameObject magicSpritePrefab;
	
	public float handNoiseAmp = 5f;
	public float handNoiseTimeFreq = 1.5f;
	
	/// <summary>
	/// Accumulates fractional emissions between frames; a flare fires once it passes 1.
	/// </summary>
	float emitChance = 0f;
	public float emitRotationZ = 0f;
	
	public GameObject arcFlarePrefab;
	public MagicColor arcFlareColorId;
	
	public int arcFlareCount = 5;
	public float arcFlareOffsetZ = -0.8f;
	public float arcFlareWhiteDuration = 0.5f;

	public float colorIntensity = 5f;
	
	public GameObject duelMagicPrefab;
	public float activateLineWidth = 20f;
    private bool isStarted = false;
    private Color color;

	#endregion
	
	#region Init

	void Start() {
        if (isStarted) {
            return;
        }

        color = MultiplyColor(colorIntensity, SingletonPersistent<Constants>.Instance.GetMagicColor(arcFlareColorId));

        isStarted = true;
	}

	#endregion
	
	void CreateArcFlares() {
		for (int i=0; i < arcFlareCount; i++) {
			// Each flare gets its own sector with a random offset inside it: with 5 flares, i=2
			// and a random value of 0.5 give 180 degrees.
			EmitArcFlare(360f * (i + Random.value) / arcFlareCount, true);
		}
	}
	
	void CreateLine(Vector3 sourcePosition, Vector3 position) {
		// Moves the source onto the target's z plane so the beam lies flat between the two points.
		Vector3 projSource = SpriteBase.ProjectPointToPlane(sourcePosition, position.z);
		
		tk2dAnimatedSprite beam = SpriteBase.CreateAnimSprite(duelMagicPrefab, "BonusFlareA", Vector3.zero, Quaternion.identity, 1f, color);
		SpriteBase.SetEndPoints(beam, projSource, position, 0f, 0f, true, activateLineWidth);
	}
	
	void EmitArcFlare(float rotationZ, bool fromWhite) {
		Transform trans = transform;
		
		float scale = Random.Range(emitScaleMin, emitScaleMax);
		
		Quaternion orientation = Quaternion.Euler(0f, 0f, rotationZ);
		
		// Rotating the offset by the angle places the flare emitOffsetY from the centre along that
		// direction.
		Vector3 arcFlarePos = trans.position + orientation * new Vector3(0f, emitOffsetY, emitOffsetZ);
		
		tk2dAnimatedSprite flare = SpriteBase.CreateAnimSprite(arcFlarePrefab, "GemArcFlareBBright", arcFlarePos, orientation, scale, color);
		flare.gameObject.layer = gameObject.layer;
		
		if (fromWhite) {
			// The flare starts at five times its colour and tweens back to it over
			// arcFlareWhiteDuration.
			HOTween.From(flare, arcFlareWhiteDuration, "color", MultiplyColor(5f, color));
		}
	}
	
	#region Actions

	public void Activate(Vector3 position, Vector3 direction, Vector3 sourcePosition) {
        if (!isStarted) {
            Start();
        }

		gameObject.SetActive(true);
		transform.position = position;

		CreateLine(sourcePosition, position);
		
		CreateArcFlares();
	}

	public void SetActive(bool active) {
        gameObject.SetActive(active);

        if (active) {
            if (!isStarted) {
                Start();
            }

            CreateArcFlares();
        }
	}

	#endregion

	#region Update

	void Update () {
		emitChance += emitRate * Time.deltaTime;
		
		if (emitChance > 1f) {
			// Keeps only the fraction, so at most one flare comes out per frame. At rate 5 and 60
			// fps, about 0.083 is added per frame, giving a flare roughly every 12 frames.
			emitChance -= Mathf.Floor(emitChance);
			
			emitRotationZ += Random.Range(emitRotationStepMin, emitRotationStepMax);
			if (emitRotationZ > 360f) {
				emitRotationZ -= 360f;
			}
			
			EmitArcFlare(emitRotationZ, false);
		}
	}

	#endregion
}
