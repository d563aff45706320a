/*
 * Fades the alpha value of one material on this renderer by counting down in Update. FadeOut and
 * FadeInstant set up on first use, while FadeIn needs prior setup and a faded-out state, so it
 * only reverses a fade-out.
 */
using UnityEngine;

// Fades the given renderer in and out
[RequireComponent(typeof(Renderer))]
public class SimpleFader : MonoBehaviour {
	public const float fadeInTime = 0.3f;
	public const float fadeOutTime = 0.6f;

	[SerializeField]
	public int materialIndex = 0;

	protected Material material;
	protected bool fadedOut;
	protected bool fading;
	protected float startValue, endValue, time = -1f;
	protected bool initialized;

	public float materialAlpha {
		get {
			// Reads as fully opaque when there is no material.
			return material != null ? material.GetFloat(MaterialUtils.alphaPropId) : 1f;
		}
		set {
			if (material != null) {
				material.SetFloat(MaterialUtils.alphaPropId, value);
			}
		}
	}

	protected virtual void Update() {
		if (fading) {
			time -= Time.deltaTime;

			if (time <= 0f) {
				fading = false;
				materialAlpha = endValue;

				if (!fadedOut) {
					OnFadeToSolidComplete();
				}
			} else {
				// Linear from start to end over the full duration for the direction; fading out
				// from 1 with 0.3 s of 0.6 s left gives 0.5.
				materialAlpha = endValue + (time / (fadedOut ? fadeOutTime : fadeInTime)) * (startValue - endValue);
			}
		}
	}

	/// <summary>
	/// Only clears the flag, so the next FadeOut or FadeInstant fetches the material again.
	/// </summary>
	public virtual void Reset() {
		initialized = false;
	}

	public virtual void Setup() {
		fadedOut = false;
		// sharedMaterials gives the material asset itself, so alpha changes show on every renderer
		// that shares it.
		material = GetComponent<Renderer>().sharedMaterials[materialIndex];

		initialized = true;
	}

	public virtual void FadeOut() {
		if (!initialized) {
			Setup();
		}

		if (fadedOut) {
			return;
		}

		fadedOut = true;
		// Without a material the state still switches to faded out, but nothing animates.
		if (material != null) {
			startValue = materialAlpha;
			endValue = 0f;
			time = fadeOutTime;
			fading = true;
		}
	}

	public virtual void FadeIn() {
		if (!initialized) {
			return;
		}

		if (!fadedOut) {
			return;
		}

		fadedOut = false;
		if (material != null) {
			startValue = materialAlpha;
			endValue = 1f;
			time = fadeInTime;
			fading = true;
		}
	}

	public void FadeInstant(float alpha) {
		if (!initialized) {
			Setup();
		}

		fading = false;
		time = -1f;
		// Any alpha at or below 0 counts as faded out, so a later FadeIn works.
		fadedOut = alpha <= 0f;
		materialAlpha = alpha;
	}

	protected virtual void OnFadeToSolidComplete() {
	}
}
