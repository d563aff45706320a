using UnityEngine;

/// <summary>
/// A first-person controller that the app places and turns in the plan.
/// </summary>
public interface ICharacterController {
	void SetPosition(Vector3 position);
	void SetRotation(float rotation);
}
