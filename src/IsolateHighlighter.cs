/*
 * Isolates an object by moving its meshes to an isolation layer and switching the main camera's
 * overlay camera. Child objects that carry their own inactive IsolateHighlighter go to a
 * pre-isolation layer, recursively down the hierarchy. Deactivation returns them to the plain
 * furniture layer. The overlay camera turns off only when no highlighter of any kind remains
 * active.
 */
using Zenderia;
using UnityEngine;

public class IsolateHighlighter : Highlighter
{
    private bool _preIsolation = false;

    public override void Activate()
    {
        // The base call runs first so that the shared count is already updated when
        // somethingHighlighted is read.
        base.Activate();
        _preIsolation = false;
        UpdateHighlighter();
        MainCamera.Instance.ActivateOverlayCamera(true);
    }

    public override void Deactivate()
    {
        base.Deactivate();
        UpdateHighlighter();
        MainCamera.Instance.ActivateOverlayCamera(somethingHighlighted);
    }

    public override void UpdateHighlighter()
    {
        // An active piece is isolated, a child of an isolated piece is pre-isolated, and anything
        // else goes back to the furniture layer.
        MeshUtils.MoveToLayerRecursively(transform, _isActivated ? Layer.FurnitureIsolation : _preIsolation ? Layer.FurniturePreIsolation : Layer.Furniture, Layer.CombinedFurnitureMask, false);
        UpdateSubHighlighterImplementation(isActivated || _preIsolation);
    }

    public override void UpdateSubHighlighter()
    {
        UpdateSubHighlighterImplementation(isActivated || _preIsolation);
    }

    private void UpdateSubHighlighterImplementation(bool preIsolationOn)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            IsolateHighlighter sub = transform.GetChild(i).GetComponent<IsolateHighlighter>();
            // An active child keeps its own isolation, and its subtree is left alone. The descent
            // also stops at a child without an IsolateHighlighter.
            if (sub != null && !sub.isActivated)
            {
                sub.ActivatePreIsolation(preIsolationOn);
                sub.UpdateSubHighlighterImplementation(preIsolationOn);
            }
        }
    }

    private void ActivatePreIsolation(bool activate)
    {
        // Layers move only when the pre-isolation state actually changes.
        if (_preIsolation != activate)
        {
            _preIsolation = activate;
            MeshUtils.MoveToLayerRecursively(transform, activate ? Layer.FurniturePreIsolation : Layer.Furniture, Layer.CombinedFurnitureMask, false);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // The overlay is updated only when a main camera exists.
        if (MainCamera.exists)
        {
            MainCamera.Instance.ActivateOverlayCamera(somethingHighlighted);
        }
    }
}
