/*
 * Raises a target transform along its local Y axis while floating is set and lowers it when
 * cleared. Each frame it steps a progress value between 0 and 1 and eases it into a height offset.
 * SetTarget must be called before anything moves, and switching to a different target snaps it
 * back to its local origin.
 */
using UnityEngine;

public class ObjectFloater : MonoBehaviour
{
    private const float upTime = 0.15f;
    private const float downTime = 0.05f;

    private Transform _target;

    public bool isCompletelyUp
    {
        get { return factor >= 1; }
    }

    public bool floating = false;

    private float factor;
    private float height = 0.1f;
    public bool wiggle = true;

    public void SetTarget(Transform target)
    {
        bool reset = _target != target;
        _target = target;
        if (reset)
        {
            Reset();
        }
    }

    public void SetDimensions(Vector3 dimensions)
    {
        // Float height is 20% of the larger horizontal extent; for example, dimensions (2, 1, 0.5)
        // give 0.4.
        height = Mathf.Max(dimensions.x, dimensions.z) * 0.2f;
    }

    void Reset()
    {
        if (_target != null)
        {
            _target.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            _target.localRotation = Quaternion.identity;
        }
        factor = 0.0f;
    }

    void Update()
    {
        if (_target != null)
        {
            // This is computed before factor steps, so the frame on which factor reaches 0 or 1
            // still writes the final position; after that no write happens until floating flips.
            bool changed = (factor > 0 && !floating) || (factor < 1 && floating);

            if (floating && factor < 1)
            {
                // Rising from 0 to 1 takes 0.15 s of frame time and falling takes 0.05 s;
                // isCompletelyUp turns true once factor clamps at 1.
                factor = Mathf.Min(1, factor + Time.deltaTime / upTime);
            }
            else if (!floating && factor > 0)
            {
                factor = Mathf.Max(0, factor - Time.deltaTime / downTime);
            }

            float easedFactor = EaseUtils.EaseQuadraticInOut(factor);
            if (changed)
            {
                _target.localPosition = new Vector3(0.0f, height * easedFactor, 0.0f);
            }
        }
    }
}
