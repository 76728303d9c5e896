using UnityEngine;

/// <summary>
/// Helpers for rough normal-like values.
/// </summary>
public static class Nrand
{
	private const int q = 15;
	private const float c1 = (1<<q)-1;
	private const float c2 = ((int)(c1/3)) + 1;
	private const float c3 = 1.0f / c1;
	public static float NextValue()
	{
		float random = Random.value;

		// With c2 = 10923 and c1 = 32767, the sum of three uniforms maps to about -1 to +1, peaked
		// at 0.
		random = (2.0f * (random * c2 + Random.value * c2 + Random.value * c2) - (3.0f * (c2 - 1.0f))) * c3;
		return random;
	}

	public static float Convert(float random)
	{
		random = (2.0f * (random * c2 + random * c2 + random * c2) - (3.0f * (c2 - 1.0f))) * c3;
		return random;
	}

	public static float Normdist(float z_score)
	{
		float power = -((z_score * z_score) / 2);
		// Standard normal density at z_score.
		float n = 1 / (Mathf.Sqrt(2 * (Mathf.PI))) * Mathf.Exp(power);
		return n;
	}
}
