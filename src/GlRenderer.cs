/*
 * Base for immediate-mode drawers that register with the main camera's GlCamera while enabled,
 * whenever a main camera exists.
 */
using UnityEngine;

public abstract class GlRenderer : MonoBehaviour
{
	public abstract void Render();

	protected virtual void OnEnable()
	{
		if (MainCamera.exists)
			MainCamera.Instance.glCamera.Add(this);
	}

	void OnDisable()
	{
		if (MainCamera.exists)
			MainCamera.Instance.glCamera.Remove(this);
	}
}
