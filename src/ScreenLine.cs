using UnityEngine;

/// <summary>
/// A segment in screen coordinates.
/// </summary>
public class ScreenLine : ScreenElement {
	public Vector2 start;
	public Vector2 end;
}
