using UnityEngine;

/// <summary>
/// Flickers its LensFlare's brightness with noise around the brightness it started with; a burst
/// multiplies it for a moment, easing back.
/// </summary>
public class FlareBrightnessNoise : MonoBehaviourBase {
	public float noiseAmp = 0.2f;
	public float noiseFreq = 3f;
	public float burstDecayRate = 4f;	// per second

	LensFlare flare;
	float baseBrightness;
	float boost = 1f;

	void Start() {
		flare = GetComponent<LensFlare>();
		baseBrightness = flare.brightness;
	}

	public void BurstIntensity(float mult) {
		boost = mult;
	}

	void Update() {
		boost = StepTowardValue(boost, 1f, burstDecayRate, Time.deltaTime);
		flare.brightness = baseBrightness * boost * (1f + noiseAmp * ValueNoise.Noise(Time.time * noiseFreq));
	}
}
