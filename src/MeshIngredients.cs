/*
 * Holds vertex arrays and per-submesh triangle lists for building a mesh.
 */
using UnityEngine;

public struct MeshIngredients
{
    public Vector3[] vertex;
    public Vector2[] uv;
    public Vector2[] uv2;
    public Vector3[] normal;
    public Color[] color;
    public int[] triangleCount;
    public int[][] triangle;

    /// <summary>
    /// Counts submeshes from triangleCount, not from triangle; a null array gives 0.
    /// </summary>
    public int subMeshCount { get { return triangleCount != null ? triangleCount.Length : 0; } }
}
