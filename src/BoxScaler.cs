/*
 * Drives a rigged placeholder box: eight corner bones are moved to fit given dimensions, and the
 * box's own material instance is tinted. SetColor tweens from the grey default to a new color,
 * while Wobble and Finalize run an eased scale-and-brighten pulse whose per-axis strength
 * SetDimensions precomputes, so SetDimensions should run before any wobble. Every color write goes
 * through the virtual SetLoadingColors, which subclasses override to set more material properties.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class BoxScaler : MonoBehaviour {
	/// <summary>
	/// Margin added to each box dimension, so the fitted box is slightly larger than the item it
	/// stands in for.
	/// </summary>
	private const float ENLARGE_FACTOR = 0.01f;
	private const float COLOR_TWEEN_TIME = 0.25f;
	private const float FINALIZE_TIME = 0.8f;
	private const float WOBBLE_SIZE = 0.1f;

	[SerializeField] protected Renderer boxRenderer;
	[SerializeField] protected Renderer shadowRenderer;
	[SerializeField] protected Transform root;
	[SerializeField] protected Transform boneTopXpZp, boneTopXpZn, boneTopXnZn, boneTopXnZp;
	[SerializeField] protected Transform boneBottomXpZp, boneBottomXpZn, boneBottomXnZn, boneBottomXnZp;

	protected Material material;
	protected static readonly Color DEFAULT_COLOR = new Color(0.75f, 0.75f, 0.75f);
	protected Color color = DEFAULT_COLOR;

	protected static float LOADING_COLOR_CONTRAST = 0.1f;

	private Vector3 wobbleSize;

	protected virtual void Awake() {
		// Reading Renderer.material gives this renderer its own material instance, so later color
		// and texture changes affect only this box.
		material = boxRenderer.material;

		SetLoadingColors(DEFAULT_COLOR);
	}

	IEnumerator SetColorRoutine(Color color) {
		// Each step lerps from the grey default, not from the current color; with 0.1 s frames the
		// factor goes 0.4, then 0.8, then the timer drops below zero and the exact target is
		// written once before the loop ends.
		var colorSetTimer = COLOR_TWEEN_TIME;
		while (colorSetTimer > 0) {
			colorSetTimer -= Time.deltaTime;
			if (colorSetTimer >= 0) {
				float factor = 1f - (colorSetTimer / COLOR_TWEEN_TIME);
				SetLoadingColors(Color.Lerp(DEFAULT_COLOR, color, factor));
				yield return null;
			} else {
				SetLoadingColors(color);
			}
		}
	}

	IEnumerator WobbleRoutine(bool destroy = false, UnityAction doneCallback = null) {
		var wobbleTimer = 0f;

		float h, s, v;
		// Peak color of the pulse: value raised by the loading contrast and saturation by 20%,
		// both capped at 1.
		Color.RGBToHSV(color, out h, out s, out v);
		v = Mathf.Min(1f, v + LOADING_COLOR_CONTRAST);
		s = Mathf.Min(1f, s * 1.2f);
		var superColor = Color.HSVToRGB(h, s, v);

		while (wobbleTimer < FINALIZE_TIME) {
			wobbleTimer += Time.deltaTime;
			// Once elapsed time passes the finalize time, the optional destroy and the callback
			// run and the loop ends; Unity defers Destroy to the end of the frame, so the callback
			// still runs.
			if (wobbleTimer > FINALIZE_TIME) {
				if (destroy) {
					Destroy(gameObject);
				}

			if (doneCallback != null) {
				doneCallback();
			}
			} else {
				// The eased factor may leave 0..1, so LerpUnclamped carries any overshoot into the
				// color as it does into the scale.
				float factor = (wobbleTimer / FINALIZE_TIME).EaseOutElasticTowardsZero();
				root.localScale = Vector3.one + wobbleSize * factor;
				Color unitColor = Color.LerpUnclamped(color, superColor, factor);
				material.SetColor(MaterialUtils.colorPropId, unitColor);
				SetLoadingColors(unitColor);
				yield return null;
			}
		}
	}

	public void SetDimensions(Vector3 dimensions) {
		// Local z is the vertical axis: dimensions.y sets the top bones' height and dimensions.z
		// the local y spread. For (1, 2, 0.5), halfDims is (0.505, 1.005, 0.255), the top bones
		// sit at height 2.01 with x ±0.505 and y ±0.255, and the bottom bones sit just below zero.
		Vector3 halfDims = (dimensions + new Vector3(ENLARGE_FACTOR, ENLARGE_FACTOR, ENLARGE_FACTOR)) * 0.5f;
		float heightFloored = dimensions.y + ENLARGE_FACTOR;
		float floored = -0.01f;
		boneTopXpZp.localPosition = new Vector3(halfDims.x, -halfDims.z, heightFloored);
		boneTopXpZn.localPosition = new Vector3(halfDims.x, halfDims.z, heightFloored);
		boneTopXnZn.localPosition = new Vector3(-halfDims.x, halfDims.z, heightFloored);
		boneTopXnZp.localPosition = new Vector3(-halfDims.x, -halfDims.z, heightFloored);
		boneBottomXpZp.localPosition = new Vector3(halfDims.x, -halfDims.z, floored);
		boneBottomXpZn.localPosition = new Vector3(halfDims.x, halfDims.z, floored);
		boneBottomXnZn.localPosition = new Vector3(-halfDims.x, halfDims.z, floored);
		boneBottomXnZp.localPosition = new Vector3(-halfDims.x, -halfDims.z, floored);

		// One texture tile per unit of width and depth; every component is a divisor in this
		// method, so callers pass non-zero dimensions.
		material.mainTextureScale = new Vector2(1.0f / dimensions.x, 1.0f / dimensions.z);

		// Pulse strength is inverse to size, so large boxes pulse less; (1, 2, 0.5) gives (0.1,
		// 0.1, 0.05), with the y and z entries taken from dimensions.z and dimensions.y to match
		// the bone layout.
		wobbleSize.x = WOBBLE_SIZE / dimensions.x;
		wobbleSize.y = (WOBBLE_SIZE / dimensions.z) * 0.5f;
		wobbleSize.z = WOBBLE_SIZE / dimensions.y;
	}

	public void Wobble() {
		StartCoroutine(WobbleRoutine());
	}

	/// <summary>
	/// Runs the same pulse as Wobble, then destroys the GameObject when selfDestruct is set and
	/// invokes doneCallback.
	/// </summary>
	public void Finalize(bool instant = false, bool selfDestruct = true, UnityAction doneCallback = null) {
		StartCoroutine(WobbleRoutine(selfDestruct, doneCallback));
	}

	public void SetVisibility(bool visible, bool shadowVisible = true) {
		boxRenderer.enabled = visible;
		// The shadow can only show while the box itself is visible.
		shadowRenderer.enabled = visible && shadowVisible;
	}

	public void SetColor(Color color) {
		// Stored before the tween so a later pulse brightens around the new color.
		this.color = color;
		StartCoroutine(SetColorRoutine(color));
	}

	protected virtual void SetLoadingColors(Color color) {
		float h, s, v;
		Color.RGBToHSV(color, out h, out s, out v);
		// Brightens by adding the contrast in linear space and converting back, capped at 1; a
		// value of 0.75 comes out at about 0.81.
		var linearV = Mathf.GammaToLinearSpace(v);
		var lighterV = Mathf.LinearToGammaSpace(Mathf.Min(1f, linearV + LOADING_COLOR_CONTRAST));
		material.SetColor(MaterialUtils.colorPropId, Color.HSVToRGB(h, s, lighterV));
	}
}
