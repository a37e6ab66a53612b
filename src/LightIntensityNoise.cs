/*
 * Flickers the attached Light with Perlin noise around a base intensity, or around dimIntensity
 * when dim is set. Boost adds extra intensity that is stepped back toward zero using boostDecay
 * each frame. Start must run before Update, because Start fetches the light and creates the noise
 * source.
 */
using UnityEngine;

public class LightIntensityNoise : MonoBehaviourBase {
	[SerializeField]
	public float _intensity = 1.0f;
	public bool dim = false;
	public float dimIntensity = 0.1f;
	
	public float frequency = 1.0f;
	public float amplitude = 1.0f;
	public float boostDecay = 0.5f;

	float time = 0.0f;
	Light myLight;
	Perlin perlin;
	float boostAmount = 0;

	public float Intensity
	{
		set { _intensity = value; }
		get { return _intensity;  }
	}

	void Start() {
		myLight = GetComponent<Light>();

		perlin = new Perlin(0);
	}

	public void Boost(float boost)
	{
		boostAmount += boost;
	}

	void Update() {
		float deltaTime = Time.deltaTime;
		time += deltaTime;

		float intensity = _intensity;

		if (dim) {
			intensity = dimIntensity;
		}

		intensity += boostAmount;

		// Noise scales the whole value: intensity 1, amplitude 1 and noise 0.3 give 1.3.
		myLight.intensity = intensity * (1.0f + amplitude * perlin.Noise(time * frequency));

		// The boost is applied this frame before it decays.
		boostAmount = StepTowardValue(boostAmount, 0f, boostDecay, deltaTime);
	}
}
