/*
 * PhysicsRaycaster whose sortOrderPriority is set per instance, defaulting to int.MinValue, the
 * lowest possible.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PrioritizedPhysicsRaycaster : PhysicsRaycaster
{
    public int customSortOrderPriority = int.MinValue;

    public override int sortOrderPriority
    {
        get
        {
            return customSortOrderPriority;
        }
    }
}
