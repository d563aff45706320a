/*
 * Fallback pointer handler for the AR view. Pointer down and click are reported to ARMain as hits
 * on the ground or on empty space, clicks only when no drag took place. A single-pointer drag
 * moves ARMain's root across the ground, keeping the screen offset between pointer and root
 * measured at drag start, with ground positions clamped by maxDistance. One instance is kept by
 * the base Awake.
 */
using Zenderia;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The input module forwards events to components that are listening to Pointer interaction.
/// Due to the use of <see cref="PrioritizedMixedPhysicsRaycaster"/> raycasts are only performed
/// against game objects on the Foreground layer. Therefor this script is the fallback for handling
/// any other Pointer events.
/// </summary>
public class GlobalEventHandlerAugmented : GlobalEventHandlerBase
{
    [SerializeField]
    private Camera mainCamera;
    /// <summary>
    /// Limit passed to GetGroundPositionClamped when placing the root.
    /// </summary>
    [SerializeField]
    private float maxDistance = 25f;
    [SerializeField]
    private bool enableGlobalDrag = true;
    
    private ARMain arMain;
    /// <summary>
    /// Screen-space gap from pointer to root, fixed at drag start so the root does not jump under
    /// the pointer.
    /// </summary>
    private Vector2 screenOffset;
    private bool dragging;

    public static new GlobalEventHandlerAugmented Instance
    {
        get { return _instance as GlobalEventHandlerAugmented; }
    }

    protected override void Awake()
    {
        base.Awake();
        // Only the instance the base Awake kept caches ARMain; a duplicate has already been handed
        // to Destroy.
        if (_instance == this)
        {
            arMain = ARMain.Instance;
        }
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        Vector2 groundPos;
        if (GetGroundPosition(eventData, out groundPos))
        {
            arMain.OnClickGroundImminent(groundPos);
        }
        else
        {
            arMain.OnClickEmptySpaceImminent();
        }
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        if (!eventData.dragging)
        {
            Vector2 groundPos;
            if (GetGroundPosition(eventData, out groundPos))
            {
                arMain.OnClickGround(groundPos);
            }
            else
            {
                arMain.OnClickEmptySpace();
            }
        }
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        if (enableGlobalDrag)
        {
            // Dragging starts only with at most one touch, so multi-touch gestures leave the root
            // in place.
            dragging = eventData.currentInputModule.input.touchCount <= 1;
            if (dragging)
            {
                Vector3 rootPos = mainCamera.WorldToScreenPoint(arMain.root.position);
                // A root behind the camera (z ≤ 0) has no usable screen point, so no offset is
                // applied.
                if (rootPos.z <= 0f)
                {
                    screenOffset = Vector2.zero;
                }
                else
                {
                    // E.g. root at (400,300) and pointer at (380,250) give an offset of (20,50).
                    screenOffset = (Vector2)rootPos - eventData.position;
                }
            }
        }
    }

    public override void OnDrag(PointerEventData eventData)
    {
        if (enableGlobalDrag && dragging)
        {
            UpdatePosition(eventData.position);
        }
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        if (enableGlobalDrag && dragging)
        {
            UpdatePosition(eventData.position);
            dragging = false;
        }
    }

    private void UpdatePosition(Vector2 pointerPosition)
    {
        Vector2 groundPos;
        mainCamera.GetGroundPositionClamped(pointerPosition + screenOffset, out groundPos, maxDistance);
        arMain.root.localPosition = groundPos.V2toV3();
    }
}
