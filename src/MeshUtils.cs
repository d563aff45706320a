using System;
using UnityEngine;

/// <summary>
/// Helpers for meshes and object hierarchies. The plan's 2D x and y are the 3D x and z on the
/// ground (y = 0).
/// </summary>
public static class MeshUtils
{
    public static Vector3 V2toV3(this Vector2 v)
    {
        return new Vector3(v.x, 0, v.y);
    }

    public static Vector2 V3toV2(this Vector3 v)
    {
        return new Vector2(v.x, v.z);
    }

    /// <summary>
    /// Calls action for root and its descendants whose layer is in layerMask; unless recursive, only
    /// for root and its direct children.
    /// </summary>
    public static void ForEachInLayers(Transform root, int layerMask, bool recursive, Action<Transform> action, bool isRoot = true)
    {
        if ((layerMask & (1 << root.gameObject.layer)) != 0) action(root);
        if (!isRoot && !recursive) return;
        for (int i = 0; i < root.childCount; i++)
        {
            ForEachInLayers(root.GetChild(i), layerMask, recursive, action, false);
        }
    }

    /// <summary>
    /// Moves the objects that are on a layer in mask to layer (see ForEachInLayers).
    /// </summary>
    public static void MoveToLayerRecursively(Transform root, int layer, int mask = ~0, bool recursive = true)
    {
        ForEachInLayers(root, mask, recursive, t => t.gameObject.layer = layer);
    }

    /// <summary>
    /// The bounds, in root's local space, of the meshes on the layers in layerMask (see
    /// ForEachInLayers); empty bounds at the origin when there are none.
    /// </summary>
    public static Bounds CalculateBoundsLocal(GameObject root, int layerMask, bool recursive)
    {
        Matrix4x4 toLocal = root.transform.worldToLocalMatrix;
        Bounds? result = null;
        ForEachInLayers(root.transform, layerMask, recursive, t =>
        {
            MeshFilter filter = t.GetComponent<MeshFilter>();
            if (filter == null || filter.sharedMesh == null) return;
            Bounds b = TransformBounds(toLocal * t.localToWorldMatrix, filter.sharedMesh.bounds);
            if (result.HasValue) b.Encapsulate(result.Value);
            result = b;
        });
        return result ?? new Bounds();
    }

    /// <summary>
    /// The axis-aligned bounds of the corners of box carried by matrix.
    /// </summary>
    public static Bounds TransformBounds(Matrix4x4 matrix, Bounds box)
    {
        Vector3 c = box.center, e = box.extents;
        var result = new Bounds(matrix.MultiplyPoint3x4(c - e), Vector3.zero);
        for (int i = 1; i < 8; i++)
        {
            result.Encapsulate(matrix.MultiplyPoint3x4(new Vector3(c.x + ((i & 1) == 0 ? -e.x : e.x),
                c.y + ((i & 2) == 0 ? -e.y : e.y), c.z + ((i & 4) == 0 ? -e.z : e.z))));
        }
        return result;
    }

    public static void ResetTransform(Transform transform)
    {
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
    }
}
