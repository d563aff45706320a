/*
 * Easing functions over normalized time.
 */
using UnityEngine;

public static class EaseUtils
{

    // f(time) => easedTime
	// time -> from 0 (beginning) to 1 (end)
	public static float EaseQuadraticInOut(float time)
	{
		if (time <= 0.5f)
			return ( 2 * time * time );
		
		time -= 0.5f;
		// E.g. 0.75 gives 0.875.
		return ( 2 * time * (1 - time) + 0.5f );
	}

    public static float EaseOutElasticTowardsZero(this float t)
    {
        float p = 0.3f;
        // Starts at 0 (sin(-π/2)+1), oscillates, and decays towards 0 as 2^(-10t).
        return Mathf.Pow(2, -10 * t) * (Mathf.Sin((t - p / 4) * (2 * Mathf.PI) / p) + 1);
    }
}
