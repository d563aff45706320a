/*
 * GraphicRaycaster whose sortOrderPriority is set per instance, defaulting to int.MinValue, the
 * lowest possible.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrioritizedGraphicsRaycaster : GraphicRaycaster
{
    [SerializeField]
    private int customSortOrderPriority = int.MinValue;

    public override int sortOrderPriority
    {
        get
        {
            return customSortOrderPriority;
        }
    }
}
