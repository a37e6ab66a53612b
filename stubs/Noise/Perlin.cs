// Stand-in for the engine maker's sample noise classes Perlin and FractalNoise (not here), written afresh as gradient noise.
using System;

/// Seeded gradient noise in 1-D and 2-D, about -1..1, smooth, 0 at whole coordinates.
public class Perlin {
	readonly int[] perm = new int[512];

	public Perlin(int seed) {
		int[] p = new int[256];
		for (int i = 0; i < 256; i++) {
			p[i] = i;
		}
		Random random = new Random(seed);
		for (int i = 255; i > 0; i--) {
			int j = random.Next(i + 1);
			int t = p[i]; p[i] = p[j]; p[j] = t;
		}
		for (int i = 0; i < 512; i++) {
			perm[i] = p[i & 255];
		}
	}

	static float Fade(float t) {
		return t * t * t * (t * (t * 6f - 15f) + 10f);
	}

	/// A slope in -1..1 from a hash.
	static float Grad1(int hash, float x) {
		return ((hash & 15) / 7.5f - 1f) * x;
	}

	/// A unit gradient (one of 16 directions) dotted with (x, y).
	static float Grad2(int hash, float x, float y) {
		double angle = (hash & 15) * Math.PI / 8.0;
		return (float)(Math.Cos(angle) * x + Math.Sin(angle) * y);
	}

	public float Noise(float x) {
		int xi = (int)Math.Floor(x);
		float fx = x - xi;
		xi &= 255;
		float a = Grad1(perm[xi], fx);
		float b = Grad1(perm[xi + 1], fx - 1f);
		return 2f * (a + (b - a) * Fade(fx));
	}

	public float Noise(float x, float y) {
		int xi = (int)Math.Floor(x), yi = (int)Math.Floor(y);
		float fx = x - xi, fy = y - yi;
		xi &= 255;
		yi &= 255;
		float u = Fade(fx), v = Fade(fy);
		float n00 = Grad2(perm[perm[xi] + yi], fx, fy);
		float n10 = Grad2(perm[perm[xi + 1] + yi], fx - 1f, fy);
		float n01 = Grad2(perm[perm[xi] + yi + 1], fx, fy - 1f);
		float n11 = Grad2(perm[perm[xi + 1] + yi + 1], fx - 1f, fy - 1f);
		float nx0 = n00 + (n10 - n00) * u;
		float nx1 = n01 + (n11 - n01) * u;
		return 1.4142f * (nx0 + (nx1 - nx0) * v);
	}
}

/// Sums octaves of Perlin noise, each lacunarity times finer and weighted by frequency^-h.
public class FractalNoise {
	readonly Perlin noise = new Perlin(0);
	readonly float lacunarity;
	readonly float octaves;
	readonly float[] weights;

	public FractalNoise(float h, float lacunarity, float octaves) {
		this.lacunarity = lacunarity;
		this.octaves = octaves;
		weights = new float[(int)octaves + 1];
		float frequency = 1f;
		for (int i = 0; i < weights.Length; i++) {
			weights[i] = (float)Math.Pow(frequency, -h);
			frequency *= lacunarity;
		}
	}

	/// Each octave's (noise + offset) adds in proportion to the running product of those before (capped at 1); a fractional last octave adds in part.
	public float HybridMultifractal(float x, float y, float offset) {
		float result = (noise.Noise(x, y) + offset) * weights[0];
		float weight = result;
		int i = 1;
		for (; i < (int)octaves; i++) {
			x *= lacunarity;
			y *= lacunarity;
			weight = Math.Min(weight, 1f);
			float signal = (noise.Noise(x, y) + offset) * weights[i];
			result += weight * signal;
			weight *= signal;
		}
		float remainder = octaves - (int)octaves;
		if (remainder > 0f) {
			result += remainder * noise.Noise(x * lacunarity, y * lacunarity) * weights[i];
		}
		return result;
	}
}
