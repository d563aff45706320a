using UnityEngine;
using Zenderia.Configurator;

/// <summary>
/// Component placed on European plugs / armature udder / etc, must be subclassed
/// </summary>
public abstract class SnapComponent : MonoBehaviour
{
	public enum SnapType { Flat, Parent, Child };

	// transform of the model root component
	public Transform master;
	public virtual bool visible {
		get { return gameObject.activeSelf && enabled; }
		// Setting only toggles enabled, while the getter also requires the object to be active, so
		// setting true on an inactive object still reads false.
		set { enabled = value; }
	}
	public virtual Vector3 position {
		get { return transform.position; }
	}
	public virtual Vector3 localGhostPosition {
		get { return Vector3.zero; }
	}
	public Quaternion rotation {
		get { return transform.rotation; }
	}
	public int mask;
	public SnapType snapType;
	public int id;

	public ComponentView componentView {
		// Null when no master is set; otherwise whatever ComponentView sits on the master, which
		// may also be null.
		get { return master == null ? null : master.GetComponent<ComponentView>(); }
	}

	/// <summary>
	/// True if the component has another component snapped
	/// </summary>
	public abstract bool occupied { get;}

	/// <summary>
	/// Add a docked child component
	/// </summary>
	public abstract void SetChild(ComponentView child);

	/// <summary>
	/// Remove a docked child component
	/// </summary>
	public abstract void UnsetChild(ComponentView child);

	public bool IsChildOf(Transform target)
	{
		return transform.IsChildOf(target);
	}

	/// <summary>
	/// Returns all direct docked child components
	/// </summary>
	public abstract ComponentView[] GetChildren();

	/// <summary>
	/// Returns true if candidate is a direct child of the snapcomponent
	/// </summary>
	public abstract bool IsParentOf(Transform candidate);

	/// <summary>
	/// Undocks all children components
	/// </summary>
	public abstract void UndockChildren();

	/// <summary>
	/// Gets the resulting transform of the component attached to this
	/// </summary>
	public virtual void GetSnapTransform(SnapComponent parentSnapComponent, out Vector3 newPosition, out Quaternion newRotation, Vector3? snapPosition, bool local = true)
	{
		// With local true the result is in the parent snap component's parent space; otherwise the
		// matrix starts from that parent's world matrix and the result is in world space.
		Matrix4x4 mat = local ? Matrix4x4.identity : parentSnapComponent.transform.parent.localToWorldMatrix;
		mat *= Matrix4x4.TRS(parentSnapComponent.transform.localPosition, parentSnapComponent.transform.localRotation, Vector3.one);
		if (snapPosition.HasValue)
		{
			mat *= Matrix4x4.Translate(snapPosition.Value);
		}
		else
		{
			// Without an explicit snap position the parent's ghost offset is used, which is zero
			// unless a subclass overrides it.
			mat *= Matrix4x4.Translate(parentSnapComponent.localGhostPosition);
		}
		// Undo this component's own local rotation and offset so that this component, not the
		// model root, lands on the snap point; the order of the two steps must stay inverse to
		// TRS.
		mat *= Matrix4x4.Rotate(Quaternion.Inverse(transform.localRotation));
		mat *= Matrix4x4.Translate(transform.localPosition * -1f);
		// Column 3 of the composed matrix is its translation, so this is the root position that
		// puts this component at the snap point.
		newPosition = mat.GetColumn(3);
		newRotation = LinearAlgebraUtils.QuaternionFromMatrix(mat);
	}
}
