using Zenderia;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The input module forwards events to components that are listening to Pointer interaction.
/// Due to the use of <see cref="PrioritizedMixedPhysicsRaycaster"/> raycasts are only performed
/// against game objects on the Foreground layer. Therefor this script is the fallback for handling
/// any other Pointer events.
/// </summary>
public class GlobalEventHandler : GlobalEventHandlerBase
{
    protected MainCamera _mainCamera;

    public static new GlobalEventHandler Instance
    {
        get { return _instance as GlobalEventHandler; }
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        if (!eventData.dragging)
        {
            // Single clicks use the camera's ground test directly, while double clicks go through
            // GetGroundPosition, which can fall back to the press camera.
            if (eventData.clickCount == 1)
            {
                eventData.selectedObject = this.gameObject;
                Vector2 groundPos;
                if (MainCamera.exists && MainCamera.Instance.GetGroundPosition(eventData.position, out groundPos))
                {
                    MainController.currentAppMain.OnClickGround(groundPos);
                }
                else
                {
                    MainController.currentAppMain.OnClickEmptySpace();
                }
            }
            else if (eventData.clickCount == 2)
            {
                Vector2 groundPos;
                if (GetGroundPosition(eventData, out groundPos))
                {
                    MainController.currentAppMain.OnDoubleClickGround(groundPos);
                }
                else
                {
                    MainController.currentAppMain.OnDoubleClickEmptySpace();
                }
            }
        }
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        // The camera is resolved on drag begin; OnDrag or OnEndDrag without a begin would use a
        // null camera.
        if (_mainCamera == null)
        {
            _mainCamera = MainCamera.Instance;
        }
    }

    public override void OnDrag(PointerEventData eventData)
    {
        _mainCamera.Panned(eventData.delta, false);
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        // The final delta is passed with true to mark the end of the pan.
        _mainCamera.Panned(eventData.delta, true);
    }
}
