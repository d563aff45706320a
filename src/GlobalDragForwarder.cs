using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// This script is added on a prefab that is instantiated and added
/// to the parent of all plans on PlanView change. This solution
/// is precaution due to UGUI does not work with non UGUI children.
/// </summary>
public class GlobalDragForwarder : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{

    /// <summary>
    /// Forwards drags to the global handler; this throws if no GlobalEventHandler instance exists.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        GlobalEventHandler.Instance.OnBeginDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        GlobalEventHandler.Instance.OnDrag(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        GlobalEventHandler.Instance.OnEndDrag(eventData);
    }
}
