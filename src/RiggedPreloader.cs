/*
 * Loading placeholder that hands every preloader call to its ProgressBoxScaler. PlacePreloader
 * builds one from the FlatLoader prefab under a parent at zero local position and rotation,
 * applying visibility and size first.
 */
using UnityEngine;
using UnityEngine.Events;


public sealed class RiggedPreloader : PreloaderBase {
	[SerializeField] private Transform root;
	[SerializeField] private ProgressBoxScaler progressBoxScaler;

	private Color superColor;
	private Vector3 wobbleSize;

	public static RiggedPreloader PlacePreloader(Transform parent, Vector3 size, bool hidden = false, bool shadowVisible = true) {
		var go = Instantiate(Resources.Load<GameObject>("Prefabs/FlatLoader"));
		var preloader = go.GetComponent<RiggedPreloader>();

		// Assigning transform.parent keeps the world pose, so the local position and rotation are
		// reset afterwards.
		go.transform.parent = parent;
		go.transform.localPosition = Vector3.zero;
		// A hidden preloader never shows its shadow.
		preloader.SetVisibility(!hidden, !hidden && shadowVisible);
		// A near-zero size is replaced by the default dimensions.
		preloader.SetDimensions(size.sqrMagnitude < float.Epsilon ? Zenderia.Constants.defaultDimensions : size);
		go.transform.localRotation = Quaternion.identity;

		return preloader;
	}

	public override void SetProgress(float realProgress) {
		progressBoxScaler.SetProgress(realProgress);
	}

	public override void SetDimensions(Vector3 dimensions) {
		progressBoxScaler.SetDimensions(dimensions);
	}

	public override void FinalizePreloader(bool instant = false, bool selfDestruct = true, UnityAction doneCallback = null) {
		progressBoxScaler.Finalize(instant, selfDestruct, doneCallback);
	}

	public override void SetVisibility(bool visible, bool shadowVisible = true) {
		progressBoxScaler.SetVisibility(visible, shadowVisible);
	}
	public override void SetColor(Color color) {
		progressBoxScaler.SetColor(color);
	}
}
