using UnityEngine;

/// <summary>
/// Smooth 2D gradient (Perlin) noise and its fractal sum, for effects that wobble over space and time.
/// </summary>
public static class Noise2D
{
	const int Octaves = 4;

	static readonly int[] perm = BuildPermutation();

	static int[] BuildPermutation()
	{
		// A fixed shuffle of 0..255, repeated once so lookups need no wrap.
		int[] p = new int[512];
		for (int i = 0; i < 256; i++)
			p[i] = i;
		System.Random random = new System.Random(1);
		for (int i = 255; i > 0; i--)
		{
			int j = random.Next(i + 1);
			int t = p[i]; p[i] = p[j]; p[j] = t;
		}
		for (int i = 0; i < 256; i++)
			p[256 + i] = p[i];
		return p;
	}

	static float Fade(float t)
	{
		return t * t * t * (t * (t * 6f - 15f) + 10f);
	}

	static float Grad(int hash, float x, float y)
	{
		// One of eight directions: the axes and the diagonals.
		switch (hash & 7)
		{
			case 0: return x + y;
			case 1: return -x + y;
			case 2: return x - y;
			case 3: return -x - y;
			case 4: return x;
			case 5: return -x;
			case 6: return y;
			default: return -y;
		}
	}

	/// <summary>
	/// Gradient noise at p, about -1..1, 0 on every whole-number point, changing smoothly in between.
	/// </summary>
	public static float Noise(Vector2 p)
	{
		int xi = Mathf.FloorToInt(p.x) & 255;
		int yi = Mathf.FloorToInt(p.y) & 255;
		float x = p.x - Mathf.Floor(p.x);
		float y = p.y - Mathf.Floor(p.y);
		float u = Fade(x);
		float v = Fade(y);
		int aa = perm[perm[xi] + yi], ab = perm[perm[xi] + yi + 1];
		int ba = perm[perm[xi + 1] + yi], bb = perm[perm[xi + 1] + yi + 1];
		float bottom = Mathf.Lerp(Grad(aa, x, y), Grad(ba, x - 1f, y), u);
		float top = Mathf.Lerp(Grad(ab, x, y - 1f), Grad(bb, x - 1f, y - 1f), u);
		return Mathf.Lerp(bottom, top, v);
	}

	/// <summary>
	/// Fractal Brownian motion: four octaves of Noise, each at twice the frequency and half the weight of the one
	/// before, scaled back to about -1..1.
	/// </summary>
	public static float Fbm(Vector2 p)
	{
		float sum = 0f, amplitude = 1f, total = 0f;
		for (int i = 0; i < Octaves; i++)
		{
			sum += amplitude * Noise(p);
			total += amplitude;
			p *= 2f;
			amplitude *= 0.5f;
		}
		return sum / total;
	}
}
