/*
 * Selection endpoint on a GameObject: each call broadcasts one selection event to every
 * ISelectable component on that object. Whether it is selected is answered by SelectionManager,
 * which also reads target to choose how a selection is routed.
 */
using UnityEngine;

public class Selectable : MonoBehaviour {
	public delegate void SelectDelegate(ISelectable handler);

	/// <summary>
	/// Lambdas are stored once as static delegates, so a broadcast allocates no new delegate.
	/// </summary>
	private static SelectDelegate selectFunctor = (ISelectable x) => x.Selected();
	private static SelectDelegate deselectFunctor = (ISelectable x) => x.Deselected();
	private static SelectDelegate selectImminentFunctor = (ISelectable x) => x.SelectImminent();
	private static SelectDelegate selectFailedFunctor = (ISelectable x) => x.SelectFailed();
	private static SelectDelegate deselectImminentFunctor = (ISelectable x) => x.DeselectImminent();
	private static SelectDelegate deselectFailedFunctor = (ISelectable x) => x.DeselectFailed();

	public MonoBehaviour target;

	public bool selected => SelectionManager.IsSelected(this);

	public void Select() {
		this.Execute(selectFunctor);
	}

	public void Deselect() {
		this.Execute(deselectFunctor);
	}

	public void SelectImminent() {
		this.Execute(selectImminentFunctor);
	}

	public void SelectFailed() {
		this.Execute(selectFailedFunctor);
	}

	public void DeselectImminent() {
		this.Execute(deselectImminentFunctor);
	}

	public void DeselectFailed() {
		this.Execute(deselectFailedFunctor);
	}

	private void Execute(SelectDelegate functor) {
		// Handlers are fetched on every call, so components added later are included.
		var handlers = base.gameObject.GetComponents<ISelectable>();
		for (int i = 0; i < handlers.Length; i++) {
			functor(handlers[i]);
		}
	}
}
