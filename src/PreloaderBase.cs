/*
 * Abstract contract for loading indicators: progress, size, visibility, and a finalize step with
 * optional instant, self-destruct and completion-callback settings.
 */
using Zenderia;
using UnityEngine;

public abstract class PreloaderBase : MonoBehaviour
{
	public abstract void SetProgress(float realProgress);
	public abstract void SetDimensions(Vector3 dimensions);
	public abstract void FinalizePreloader(bool instant = false, bool selfDestruct = true, UnityEngine.Events.UnityAction doneCallback = null);
	public abstract void SetVisibility(bool visible, bool shadowVisible = true);

	/// <summary>
	/// The default does nothing, so subclasses need not support color.
	/// </summary>
	public virtual void SetColor(Color color)
	{

	}
}
