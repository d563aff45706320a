/*
 * Input module that, while a target object is set, replaces normal processing with a forwarded
 * drag: it raycasts at the external cursor, takes the nearest SnapHint hit as the hovered object,
 * sends enter and exit as the hover changes, and sends drag to the target each frame. Without a
 * target it behaves as a StandaloneInputModule. SetTarget begins the drag and UnsetTarget ends it,
 * so calls must come in that order. SetExternInputEnabled swaps the module's input between
 * ExternInput and the input it had before.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ExternInputModule : StandaloneInputModule
{
    /// <summary>
    /// Last awakened module; a later Awake replaces it with a warning, and OnDestroy clears it only
    /// if it still points to this module.
    /// </summary>
    private static ExternInputModule _current;
    public static ExternInputModule current
    {
        get { return _current; }
    }

    public static bool exists
    {
        get { return _current != null; }
    }

	private GameObject m_TargetObject;
    private BaseInput originalInput;
    public ExternInput externInput; // Changed to public for easier setting directly on GameObject
    /// <summary>
    /// One event data object lives for the whole drag, so pointerCurrentRaycast remembers the last
    /// hovered object from frame to frame.
    /// </summary>
    PointerEventData ped;

    protected override void Awake()
	{
		base.Awake();
		if (_current != null)
		{
			Debug.LogWarning("Overriding current ExternInputModule!");
		}
		_current = this;
		ped = new PointerEventData(eventSystem);
		ped.dragging = true;
	}
    protected override void OnDestroy()
	{
		base.OnDestroy();
		if (_current == this)
			_current = null;
	}

    public override void Process()
	{
        if (m_TargetObject != null)
		{
            // Plan the ray origin on the horizontal plane
            transform.rotation = MainCamera.Instance.transform.rotation;

            ped.position = externInput.compositionCursorPos;

            // Determine ray
            eventSystem.RaycastAll(ped, m_RaycastResultCache);

            // Choose only results against SnapHints
            int nearestHintIdx = -1;
            float nearestHintDist = float.MaxValue;
            // Only hits on objects carrying a SnapHint count and the smallest distance wins, e.g.
            // hints at 3 and 5 units pick the one at 3.
            for (int i = 0; i < m_RaycastResultCache.Count; i++)
            {
                var result = m_RaycastResultCache[i];
                var hint = result.gameObject.GetComponent<SnapHint>();
                if (hint != null)
                    if (result.distance < nearestHintDist)
                    {
                        nearestHintIdx = i;
                        nearestHintDist = result.distance;
                    }
            }
            GameObject target = null;
            // Read before the raycast result is replaced, so the previous hover target can still
            // get its exit event.
            var lastOver = ped.pointerCurrentRaycast.gameObject;
            if (nearestHintIdx >= 0)
            {
                var result = m_RaycastResultCache[nearestHintIdx];
                ped.pointerCurrentRaycast = result;
                target = result.gameObject;
            }
            else
                ped.pointerCurrentRaycast = new UnityEngine.EventSystems.RaycastResult();

            // Add enter and exit events
            if (lastOver != null && lastOver != target)
                ExecuteEvents.Execute(lastOver, ped, ExecuteEvents.pointerExitHandler);
            if (target != null && lastOver != target)
                ExecuteEvents.Execute(target, ped, ExecuteEvents.pointerEnterHandler);

            // Add Dragged event
            ExecuteEvents.Execute(m_TargetObject, ped, ExecuteEvents.dragHandler);


        }
        else
        {
            base.Process();
        }
        // Clears the one-frame button edges after this frame's events have used them.
        if (externInput.enabled)
            externInput.Process();
    }

	public void SetTarget(GameObject target)
	{
		// m_TargetObject is the general target
		m_TargetObject = target;
        ped.position = externInput.mousePosition;

        // Set this ped's RayCaster to prioritized (Default is PhysicsRaycaster)
        RaycastResult res = ped.pointerCurrentRaycast;
        res.module = MainCamera.Instance.GetComponent<PrioritizedPhysicsRaycaster>();
        ped.pointerCurrentRaycast = res;

        ExecuteEvents.Execute(m_TargetObject, ped, ExecuteEvents.beginDragHandler);
    }

    public void UnsetTarget()
    {
        ped.position = externInput.mousePosition;
        // endDrag goes to the target before it is cleared, with the same event data used during
        // the drag.
        ExecuteEvents.Execute(m_TargetObject, ped, ExecuteEvents.endDragHandler);
        m_TargetObject = null;
    }

    public void SetExternInputEnabled(bool enableExtern)
    {
        externInput.enabled = enableExtern;
        // The first input seen is kept, so turning external input off later re-enables that input.
        if(originalInput == null)
        {
            originalInput = this.input;
        }
        // The original input must be configured such that
        //  it does not interfere with its own behaviour
        originalInput.enabled = !enableExtern;
        // A null override makes the module use its own input again.
        m_InputOverride = enableExtern ? externInput : null;
    }
}
