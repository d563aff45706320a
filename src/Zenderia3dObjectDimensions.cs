/*
 * Scales its transform so an object authored at originalDimensions shows at the requested size,
 * with optional mirroring.
 */
using System;
using UnityEngine;

public class Zenderia3dObjectDimensions : MonoBehaviour
{
    private const float MIN_SIZE = 0.01f;
    public Vector3 originalDimensions;

    public virtual void SetDimensions(Vector3 dimensions, bool flipX, bool flipY)
    {
        dimensions.y = Mathf.Max(dimensions.y, MIN_SIZE);
        // Height is clamped to at least MIN_SIZE, and an original axis near zero keeps scale 1.
        // Example: original (2,1,4) and requested (1,3,8) give (0.5,3,2); flipX negates x and
        // flipY negates z.
        Vector3 newScale = new Vector3((originalDimensions.x < Single.Epsilon ? 1f : dimensions.x / originalDimensions.x) * (flipX ? -1 : 1),
            (originalDimensions.y < Single.Epsilon ? 1f : dimensions.y / originalDimensions.y),
            (originalDimensions.z < Single.Epsilon ? 1f : dimensions.z / originalDimensions.z) * (flipY ? -1 : 1));
        transform.localScale = newScale;
    }

    public virtual void SetScale(Vector3 scale)
    {
        transform.localScale = scale;
    }
}
