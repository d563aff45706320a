using UnityEngine;

/// <summary>
/// Switches renderers in a hierarchy on and off without deactivating the objects, so their
/// scripts keep running.
/// </summary>
public static class RendererUtils
{
    public static void HideAllRenderers(Transform root)
    {
        SetAllRenderersEnabled(false, root, true);
    }

    /// <summary>
    /// Unless recursive, only the renderers of root and its direct children.
    /// </summary>
    public static void SetAllRenderersEnabled(bool enabled, Transform root, bool recursive)
    {
        SetAllRenderersEnabled(enabled, root, ~0, recursive);
    }

    /// <summary>
    /// Only the renderers on objects whose layer is in layerMask.
    /// </summary>
    public static void SetAllRenderersEnabled(bool enabled, Transform root, int layerMask, bool recursive = true)
    {
        MeshUtils.ForEachInLayers(root, layerMask, recursive, t =>
        {
            Renderer renderer = t.GetComponent<Renderer>();
            if (renderer != null) renderer.enabled = enabled;
        });
    }
}
