using UnityEngine;

/// <summary>
/// Smooth value noise in -1..1 (random values on the integer lattice, eased between) and its
/// fractal sums.
/// </summary>
public static class ValueNoise {
	static float Lattice(int x, int y) {
		uint h = (uint)x * 374761393u + (uint)y * 668265263u;
		h = (h ^ (h >> 13)) * 1274126177u;
		h ^= h >> 16;
		return h / (float)uint.MaxValue * 2f - 1f;
	}

	static float Ease(float t) {
		return t * t * (3f - 2f * t);
	}

	public static float Noise(float x) {
		return Noise(x, 0f);
	}

	static float Noise(float x, float y) {
		int ix = Mathf.FloorToInt(x);
		int iy = Mathf.FloorToInt(y);
		float fx = Ease(x - ix);
		float fy = Ease(y - iy);
		float bottom = Mathf.Lerp(Lattice(ix, iy), Lattice(ix + 1, iy), fx);
		float top = Mathf.Lerp(Lattice(ix, iy + 1), Lattice(ix + 1, iy + 1), fx);
		return Mathf.Lerp(bottom, top, fy);
	}

	/// <summary>
	/// Sum of octaves of Noise, each amplitude and frequency multiplied on from the last.
	/// </summary>
	public static float FractalNoise(float x, int octaves, float amp, float freq, float ampMult, float freqMult) {
		return FractalNoise(x, 0f, octaves, amp, freq, 0f, ampMult, freqMult, 1f);
	}

	public static float FractalNoise(float x, float y, int octaves, float amp, float xFreq, float yFreq, float ampMult, float xFreqMult, float yFreqMult) {
		float sum = 0f;
		for (int i = 0; i < octaves; i++) {
			sum += amp * Noise(x * xFreq, y * yFreq);
			amp *= ampMult;
			xFreq *= xFreqMult;
			yFreq *= yFreqMult;
		}
		return sum;
	}
}
