using UnityEngine;

/// <summary>
/// Where the camera's rays meet the ground, the plane y = 0, in plan coordinates (x, z).
/// </summary>
public static class CameraExtension
{
    /// <summary>
    /// False, with the position zero, when the ray misses the ground.
    /// </summary>
    public static bool GetGroundPosition(this Camera camera, Vector2 screenPosition, out Vector2 groundPosition)
    {
        return GetGroundPosition(camera.ScreenPointToRay(screenPosition), out groundPosition);
    }

    /// <summary>
    /// Keeps the position within maxDistance of the point below the ray's origin; a ray that misses
    /// the ground gives the point at maxDistance in its horizontal direction.
    /// </summary>
    public static bool GetGroundPositionClamped(this Camera camera, Vector2 screenPosition, out Vector2 groundPosition, float maxDistance)
    {
        Ray ray = camera.ScreenPointToRay(screenPosition);
        bool hit = GetGroundPosition(ray, out groundPosition);
        Vector2 foot = ray.origin.V3toV2();
        Vector2 offset = hit ? groundPosition - foot : ray.direction.V3toV2().normalized * maxDistance;
        if (offset.sqrMagnitude > maxDistance * maxDistance) offset = offset.normalized * maxDistance;
        groundPosition = foot + offset;
        return hit;
    }

    public static Vector3 GetGroundPositionFromViewportPosition(this Camera camera, Vector2 viewportPosition)
    {
        Vector2 groundPosition;
        GetGroundPosition(camera.ViewportPointToRay(viewportPosition), out groundPosition);
        return groundPosition.V2toV3();
    }

    static bool GetGroundPosition(Ray ray, out Vector2 groundPosition)
    {
        float enter;
        bool hit = new Plane(Vector3.up, Vector3.zero).Raycast(ray, out enter);
        groundPosition = hit ? ray.GetPoint(enter).V3toV2() : Vector2.zero;
        return hit;
    }
}
