/// <summary>
/// Receives the selection events that Selectable forwards to the components on its GameObject.
/// </summary>
public interface ISelectable {
	void Selected();
	void Deselected();
	void SelectImminent();
	void SelectFailed();
	void DeselectImminent();
	void DeselectFailed();
}
