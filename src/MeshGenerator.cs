using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds simple meshes.
/// </summary>
public static class MeshGenerator
{
    /// <summary>
    /// A closed cylinder (a cone frustum when the radii differ) along +y with the given number of
    /// sides. Both rims are chamfered by bevel. The sides are shaded smooth when the angle between
    /// neighbouring sides (360 / sides) is at most smoothingAngle, else flat. It stands on y = 0, or
    /// is centred on the origin when centered.
    /// </summary>
    public static Mesh ConstructCylinder(float bottomRadius, float topRadius, float height, int sides, float smoothingAngle, float bevel, bool centered)
    {
        float y0 = centered ? -height * 0.5f : 0f, y1 = y0 + height;
        // The profile from the bottom centre over the rims to the top centre, as (radius, y).
        Vector2[] profile = {
            new Vector2(0, y0), new Vector2(bottomRadius - bevel, y0), new Vector2(bottomRadius, y0 + bevel),
            new Vector2(topRadius, y1 - bevel), new Vector2(topRadius - bevel, y1), new Vector2(0, y1)
        };
        bool smooth = 360f / sides <= smoothingAngle;
        var vertices = new List<Vector3>();
        var normals = new List<Vector3>();
        var triangles = new List<int>();
        for (int p = 0; p + 1 < profile.Length; p++)
        {
            Vector2 tangent = profile[p + 1] - profile[p];
            Vector2 normal = new Vector2(tangent.y, -tangent.x).normalized;
            for (int s = 0; s < sides; s++)
            {
                int first = vertices.Count;
                for (int k = 0; k < 4; k++)
                {
                    Vector2 point = profile[p + k / 2];
                    float angle = (s + k % 2) * 2f * Mathf.PI / sides;
                    float normalAngle = smooth ? angle : (s + 0.5f) * 2f * Mathf.PI / sides;
                    vertices.Add(new Vector3(point.x * Mathf.Cos(angle), point.y, point.x * Mathf.Sin(angle)));
                    normals.Add(new Vector3(normal.x * Mathf.Cos(normalAngle), normal.y, normal.x * Mathf.Sin(normalAngle)));
                }
                triangles.AddRange(new[] { first, first + 2, first + 1, first + 2, first + 3, first + 1 });
            }
        }
        var mesh = new Mesh();
        mesh.vertices = vertices.ToArray();
        mesh.normals = normals.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.RecalculateBounds();
        return mesh;
    }
}
