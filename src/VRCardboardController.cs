using UnityEngine;

/// <summary>
/// Cardboard controller for placing character.
/// </summary>
public class VRCardboardController : MonoBehaviour, ICharacterController
{
    [SerializeField] private Transform headParent;
    [SerializeField] private Transform gvrHead;
    [SerializeField] private float MovementSpeed = 1.0f;

    /// <summary>
    /// Sets the position of character. This automatically rotates character head to face in same 
    /// direction as character. 
    /// </summary>
    /// <param name="position">The position.</param>
    public void SetPosition(Vector3 position)
    {
        // The root always stands at height 1, and the rest of the requested height goes to the
        // head. For example, y 1.7 gives a root y of 1 and a head local y of 0.7.
        float headPosition = position.y;
        position.y = 1.0f;
        transform.position = position;
        headParent.localPosition = new Vector3(0, headPosition - 1.0f, 0);
    }

    /// <summary>
    /// Rotate character alongiside his up axis.
    /// </summary>
    public void SetRotation(float rotation)
    {
        // Local angles are used, so the yaw is relative to the parent. Any x or z tilt is reset to
        // zero.
        transform.localEulerAngles = new Vector3(0.0f, rotation, 0.0f);
    }

    /// <summary>
    /// Sets the parent of object with delegate method for transform.
    /// </summary>
    public void SetParent(Transform parent, bool worldPositionStays)
    {
        // With worldPositionStays false, the current local position and rotation are reinterpreted
        // in the new parent's space.
        transform.SetParent(parent, worldPositionStays);
    }
}
