/*
 * Screen-space handle placed below a world object that rotates an IRotatable by horizontal
 * dragging. SetTarget binds a rotation target and a position target, subscribes to the position
 * target's removed event and shows the handle. UnsetTarget unsubscribes and either hides the
 * handle at once or fades it out over 0.35 seconds, after which the position target is cleared and
 * the component disables itself. While enabled, Update projects the position target through the
 * active camera every frame. Each drag step writes a new rotation to the target and raises
 * onRotation.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Zenderia;

public class SimpleRotateGizmo : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {
	[SerializeField] float sensibility = 0.1f;
	RectTransform rectTransform;

	[SerializeField] RectTransform handle;
	Image handleImage;

	IRotatable target;
	IGizmoTarget positionTarget;
	Camera activeCamera;

	public event UnityAction onRotation;
	Vector2 startPosition;
	float startRotation;
	Coroutine fadeoutRoutine;

	private void Start() {
		rectTransform = GetComponent<RectTransform>();
		handleImage = handle.GetComponent<Image>();
		handle.gameObject.SetActive(false);
		// Without instant, this starts a fade-out, so the component stays enabled for about 0.35
		// seconds before it turns itself off.
		UnsetTarget(false);
	}

	private void Update() {
		UpdatePosition();
	}

	void UpdatePosition() {
		// The cast to UnityEngine.Object uses Unity's overloaded null check, so a destroyed target
		// counts as null; a position target that is not a Unity object is never followed.
		if (positionTarget != null && positionTarget as UnityEngine.Object != null && activeCamera != null) {
			Vector2 pos = activeCamera.WorldToScreenPoint(positionTarget.GetGizmoPosition(activeCamera));
			// The handle sits 50 screen pixels below the projected point, and the result is
			// divided by the GUI scale: at scale 2, a point at y 300 becomes anchored y 125.
			pos.y -= 50f;
			rectTransform.anchoredPosition = pos * (1f / MainController.guiScale);
		}
	}

	public void SetActiveCamera(Camera camera) {
		activeCamera = camera;
		UpdatePosition();
	}

	public void SetTarget(IRotatable newTarget, IGizmoTarget newPositionTarget) {
		// A fade-out still running would hide the handle and drop the new target when it ends.
		if (fadeoutRoutine != null) StopCoroutine(fadeoutRoutine);
		// The previous target's removal no longer unsets the new one.
		if (positionTarget != null) positionTarget.removed -= OnPositionTargetRemoved;
		target = newTarget;
		positionTarget = newPositionTarget;
		positionTarget.removed += OnPositionTargetRemoved;
		handle.gameObject.SetActive(true);
		handleImage.raycastTarget = true;
		handleImage.color = Color.white;
		enabled = true;
		UpdatePosition();
	}

	void OnPositionTargetRemoved() {
		UnsetTarget(true);
	}

	public void UnsetTarget(bool instant = false) {
		// The handle stops receiving raycasts at once, so it cannot be dragged while it fades.
		handleImage.raycastTarget = false;

		if (positionTarget != null) positionTarget.removed -= OnPositionTargetRemoved;
		if (instant) {
			positionTarget = null;
			enabled = false;
			handle.gameObject.SetActive(false);
		} else {
			if (fadeoutRoutine != null) StopCoroutine(fadeoutRoutine);
			fadeoutRoutine = StartCoroutine( FadeOut(0.35f) );
		}
	}

	IEnumerator FadeOut(float delay)
	{
		float timeLeft = delay;
		bool running = true;
		do {
			yield return null;
			timeLeft -= Time.deltaTime;
			running = timeLeft > 0f;
			// Alpha falls linearly from 1: with delay 0.35, after 0.175 seconds alpha is 0.5, and
			// the final pass sets exactly 0.
			float alpha = running ? timeLeft / delay : 0f;
			handleImage.color = new Color(1f, 1f, 1f, alpha);

		} while (running);
		// The position target is cleared only here, so the handle keeps following the object while
		// it fades.
		handle.gameObject.SetActive(false);
		positionTarget = null;
		enabled = false;
	}

	public void OnBeginDrag(PointerEventData eventData) {
		// The handle position and target rotation at drag start are the reference for every later
		// drag step.
		startPosition = handle.anchoredPosition;
		startRotation = target.rotation;
	}

	public void OnDrag(PointerEventData eventData) {
		UpdateRotation(eventData.position);
	}

	public void OnEndDrag(PointerEventData eventData) {
		UpdateRotation(eventData.position);
		// When the drag ends, the handle snaps back to where it started.
		handle.anchoredPosition = startPosition;
	}

	void UpdateRotation(Vector2 screenPosition) {
		Vector2 localPosition = rectTransform.InverseTransformPoint(screenPosition);
		// Only horizontal movement counts: moving 100 local units right of the start with
		// sensibility 0.1 lowers the rotation by 10.
		float rotation = startRotation - (localPosition.x - startPosition.x) * sensibility;
		target.rotation = rotation;
		handle.anchoredPosition = localPosition;
		if (onRotation != null) onRotation.Invoke();
	}
}
