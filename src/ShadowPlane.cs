/*
 * Base for shadow planes; NiceShadowSize scales a size, limits per-axis growth and clamps each
 * axis against the other. For size (2, 1), factor 1.5, ratio 0.5 and growth 0.4 it returns (2.4,
 * 1.4).
 */
using UnityEngine;


public abstract class ShadowPlane : MonoBehaviour {
	public abstract void UpdateShadow(Vector2 size);

    public static Vector2 NiceShadowSize(Vector2 size, float scaleFactor, float maxRatioFactor, float maxGrowth) {
        var scaledSize = size * scaleFactor;
        scaledSize.x = Mathf.Min(scaledSize.x, size.x + maxGrowth);
        scaledSize.y = Mathf.Min(scaledSize.y, size.y + maxGrowth);
        scaledSize = new Vector2(
            Mathf.Clamp(scaledSize.x, scaledSize.y * maxRatioFactor, size.x + scaledSize.y),
            Mathf.Clamp(scaledSize.y, scaledSize.x * maxRatioFactor, size.y + scaledSize.x)
        );
        return scaledSize;
    }

    protected ShadowPlane() {}
}
