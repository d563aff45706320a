using Zenderia;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The input module forwards events to components that are listening to Pointer interaction.
/// Due to the use of <see cref="PrioritizedMixedPhysicsRaycaster"/> raycasts are only performed
/// against game objects on the Foreground layer. Therefor this script is the fallback for handling
/// any other Pointer events.
/// </summary>
public abstract class GlobalEventHandlerBase : MonoBehaviour,
    IPointerDownHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    protected static GlobalEventHandlerBase _instance;

    public static GlobalEventHandlerBase Instance
    {
        get { return GlobalEventHandlerBase._instance; }
    }

    /// <summary>
    /// The first instance wins. A later one removes only this component, not its GameObject.
    /// </summary>
    protected virtual void Awake()
    {
        if (_instance == null) {
            _instance = this;
        } else {
            Destroy(this);
        }
    }
    
    void OnDestroy()
    {
        if (_instance == this)
            _instance = null;
    }
    /// <summary>
    /// Prefers the main camera, then the camera of the press. With neither, the result is false and
    /// the position is zero.
    /// </summary>
    protected virtual bool GetGroundPosition(PointerEventData eventData, out Vector2 pos)
    {
        Camera mainCamera = MainCamera.exists ? MainCamera.Instance.camera : eventData.pressEventCamera;
        if (mainCamera != null)
        {
            return mainCamera.GetGroundPosition(eventData.position, out pos);
        }
        else
        {
            pos = Vector2.zero;
            return false;
        }
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        Vector2 groundPos;
        if (GetGroundPosition(eventData, out groundPos))
        {
            MainController.currentAppMain.OnClickGroundImminent(groundPos);
        }
        else
        {
            MainController.currentAppMain.OnClickEmptySpaceImminent();
        }
    }
    public virtual void OnPointerClick(PointerEventData eventData) { }
    public abstract void OnBeginDrag(PointerEventData eventData);
    public abstract void OnDrag(PointerEventData eventData);
    public abstract void OnEndDrag(PointerEventData eventData);
}
