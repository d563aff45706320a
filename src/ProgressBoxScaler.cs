/*
 * Progress-showing box: after base setup it resets the material's progress value to 0, and every
 * color write sets a lighter primary tint and a darker secondary tint.
 */
using UnityEngine;


public class ProgressBoxScaler : BoxScaler {
	protected sealed override void Awake() {
		base.Awake();

		// Runs after base.Awake has created the material and, through the virtual
		// SetLoadingColors, already written both tints.
		material.SetFloat(MaterialUtils.progressPropId, 0f);
	}

	public void SetProgress(float realProgress) {
		// Skips calls made before Awake has created the material.
		if (material != null) {
			material.SetFloat(MaterialUtils.progressPropId, realProgress);
		}
	}

	protected override void SetLoadingColors(Color color) {
		float h, s, v;
		Color.RGBToHSV(color, out h, out s, out v);
		var linearV = Mathf.GammaToLinearSpace(v);
		var lighterV = Mathf.LinearToGammaSpace(Mathf.Min(1f, linearV + LOADING_COLOR_CONTRAST));
		// Mirror of the lighter tint, clamped at 0; a value of 0.75 yields about 0.81 and 0.68.
		var darkerV = Mathf.LinearToGammaSpace(Mathf.Max(0f, linearV - LOADING_COLOR_CONTRAST));
		material.SetColor(MaterialUtils.colorPropId, Color.HSVToRGB(h, s, lighterV));
		material.SetColor(MaterialUtils.secondaryColorPropId, Color.HSVToRGB(h, s, darkerV));
	}
}
