/*
 * Keeps one global selection in static fields, so the lazily made instance holds no state of its
 * own. RequestSelection sends ComponentView targets to ConfiguratorInterface and selects anything
 * else at once through SetSelected; ClearSelection likewise goes through ConfiguratorInterface
 * while ClearSelectionImplementation does the actual clearing. An imminent candidate is tracked
 * separately: SelectImminent and SelectFailed notify the candidate and the current selection, and
 * SetSelected clears the candidate.
 */
using Zenderia.Configurator;
using UnityEngine;
using UnityEngine.Events;

public class SelectionManager {
	private static SelectionManager _instance;
	public static UnityAction selectionChanged;
	public static UnityAction<Selectable> selectionImminent;
	public static UnityAction<Selectable> selectionFailed;
	private static Selectable _selected;
	private static Selectable selectedCandidate;
	private static Selectable selectedImminentCandidate;

	public static SelectionManager instance {
		get {
			if (_instance == null) {
				_instance = new SelectionManager();
			}
			return _instance;
		}
	}

	public static Selectable selected {
		get {
			return SelectionManager._selected;
		}
		private set {
			// selectionChanged fires only when the selection actually changes.
			if (SelectionManager._selected != value) {
				SelectionManager._selected = value;
				if (SelectionManager.selectionChanged != null) {
					SelectionManager.selectionChanged();
				}
			}
		}
	}

	public static bool somethingSelected {
		get {
			return SelectionManager.selected != null;
		}
	}

	public static bool IsSelected(Selectable obj) {
		// True when obj is non-null and is the current selection.
		return !(obj == null) && !(SelectionManager.selected != obj);
	}

	public static bool IsSelectedOrImminent(Selectable obj) {
		return !(obj == null) && (SelectionManager.selectedImminentCandidate == obj || SelectionManager.selected == obj);
	}

	public static void ClearSelection() {
		if (SelectionManager.selected == null)
			return;

		// Clearing goes through ConfiguratorInterface and does nothing when nothing is selected.
		ConfiguratorInterface.ClearSelection();
	}

	public static void ClearSelectionImplementation() {
		if (SelectionManager.selected == null)
			return;

		// Deselect handlers run while the object is still selected; the setter then clears it and
		// raises selectionChanged.
		SelectionManager.selected.Deselect();
		SelectionManager.selected = null;
		
	}

	public static void SelectImminent(Selectable newSelection) {
		// newSelection must be non-null, as SelectImminent is called on it below.
		if (SelectionManager.selected != null) {
			SelectionManager.selected.DeselectImminent();
		}
		SelectionManager.selectedImminentCandidate = newSelection;
		SelectionManager.selectedImminentCandidate.SelectImminent();
		if (SelectionManager.selectionImminent != null) {
			SelectionManager.selectionImminent(newSelection);
		}
	}

	public static void SelectFailed(Selectable failedSelection) {
		// The candidate is dropped only if it is the one that failed, but the current selection is
		// told in any case.
		if (SelectionManager.selectedImminentCandidate == failedSelection) {
			SelectionManager.selectedImminentCandidate.SelectFailed();
			SelectionManager.selectedImminentCandidate = null;
		}
		if (SelectionManager.selected != null) {
			SelectionManager.selected.DeselectFailed();
		}
		if (SelectionManager.selectionFailed != null) {
			SelectionManager.selectionFailed(failedSelection);
		}
	}

	public static void RequestSelection(Selectable newSelection) {
		selectedCandidate = newSelection;

		// Component views are selected through ConfiguratorInterface; selectedCandidate remembers
		// the request until SetSelected runs.
		if (newSelection.target is Zenderia.Configurator.ComponentView)
		{
			var componentView = newSelection.target as Zenderia.Configurator.ComponentView;
			ConfiguratorInterface.RequestSelectComponent(componentView.id);

		}
		else
		{
			SetSelected(newSelection);
		}
	}

	public static void SetSelected(Selectable newSelection) {
		// The previous selection is deselected only when it differs from the new one.
		if (SelectionManager.selected != null && SelectionManager.selected != newSelection) {
			SelectionManager.selected.Deselect();
		}

        // A pending requested candidate other than the new one is also deselected.
        if (selectedCandidate != null && selectedCandidate != newSelection) {
            selectedCandidate.Deselect();
        }

        SelectionManager.selectedImminentCandidate = null;
        // Select is called even when newSelection was already selected, while selectionChanged
        // fires only on a real change.
        SelectionManager.selected = newSelection;
		SelectionManager.selected.Select();
	}

	public static void DeleteSelected() {
		if (SelectionManager.selected != null) {
			// Unity destroys the object at the end of the frame; its handlers get no Deselect
			// call, but selectionChanged is raised.
			GameObject.Destroy(SelectionManager.selected.gameObject);
			SelectionManager.selected = null;
		} else {
			Debug.LogWarning("Nothing selected to delete");
		}
	}
}
