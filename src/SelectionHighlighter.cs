/*
 * Keeps a sprite outline on a selected object view, sized once from the view model's dimensions
 * and moved onto the target every frame; enabling the component shows the sprite and disabling it
 * hides the sprite.
 */
using UnityEngine;

using Zenderia;
public class SelectionHighlighter : MonoBehaviour
{
	private const float sizeFactor = 0.5f;

	[SerializeField] private SpriteRenderer _sprite;

	private Transform _target;

	public void SetTarget(ObjectView target) {
		_target = target.transform;

		Vector3 dim = target.viewModel.dimensions;
		Vector3 scale = _target.localToWorldMatrix.lossyScale;
		// Width comes from dim.x and depth from dim.z, both multiplied by the x world scale:
		// dimensions 2 by 1 at scale 1.5 give a 3 by 1.5 sprite.
		_sprite.size = new Vector2(dim.x * scale.x, dim.z * scale.x);

		UpdateTransform();
		enabled = true;
	}

	private void OnEnable() {
		_sprite.enabled = true;
	}

	private void OnDisable() {
		_sprite.enabled = false;
	}

	private void Update() {
		UpdateTransform();
	}

	private void UpdateTransform() {
		if (_target != null)
		{
			transform.SetPositionAndRotation(_target.position, _target.rotation);
		}
		else {
			// A missing or destroyed target switches the highlighter off, which hides the sprite
			// through OnDisable.
			enabled = false;
		}
	}
}
