/*
 * Adds one fixed hit to every raycast, aimed at a handler object, so pointer events can reach that
 * handler when nothing else is hit. Both priorities are int.MinValue and there is no event camera,
 * so hits from modules with higher priority are ordered ahead of it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class GlobalRaycaster : BaseRaycaster
{
    [SerializeField]
    private GlobalEventHandlerBase target;

    private RaycastResult result;

    protected override void Awake()
    {
        base.Awake();

        if (target == null)
        {
            // Without an assigned handler, a GlobalEventHandler on this object becomes the target.
            target = gameObject.AddComponent<GlobalEventHandler>();
        }

        result.gameObject = target.gameObject;
        result.module = this;
        result.depth = int.MaxValue;
        result.distance = float.MaxValue;
        result.index = 0;
    }

    public override Camera eventCamera
    {
        get { return null; }
    }

    public override int renderOrderPriority
    {
        get
        {
            return int.MinValue;
        }
    }

    public override int sortOrderPriority
    {
        get
        {
            return int.MinValue;
        }
    }

    public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
    {
        resultAppendList.Add(result);
    }
}
