/*
 * Base class for apps that show a plan built from XML. Start subscribes to snapping changes and
 * loads the plan from MainController, and Quit clears the plan and drops that subscription. The
 * plan and the shared context drive isolation mode, where one plan object is shown alone and the
 * objects in deactivateInIsolationMode are hidden until QuitIsolation restores them. Camera
 * switches adjust fog during and after each transition. Selection and snapping changes decide
 * whether the isolated object shows measurements.
 */
using Zenderia.Planner;
using UnityEngine;

namespace Zenderia
{
	public abstract class PlanAppMain : AppMain
	{
		public PlanViewModel plan { get; protected set; }
		/// <summary>
		/// Reads false when no context is set, so it is usable before the context exists.
		/// </summary>
		public bool isolationMode { get { return context != null && context.isolationMode; } }
		protected const float defaultCameraPitchTop = 70f;
		protected const float defaultCameraYawTop = 0f;

		protected override void Start()
		{
			base.Start();
			// Paired with the unsubscription in Quit.
			SnapManager.snappingActiveChanged += this.SnappingActiveChanged;
			if (MainController.exists)
			{
				MainController main = MainController.Instance;
				string planXml = main.planXml;
				if (planXml != null)
				{
					// The base SetPlanXml only loads the plan; the isolation id and editable flag
					// are there for overrides to use.
					this.SetPlanXml(planXml, main.objectIdToIsolate, main.contentEditable);
				}
			}
		}

		protected override void Update()
		{
			base.Update();
			// Ignored while text input is active, so pressing Delete in a text field does not
			// remove the selected object.
			if (Input.GetKeyDown(KeyCode.Delete) && !MainController.textInputActive)
			{
				if (SelectionManager.somethingSelected && SelectionManager.selected.target is ViewBase)
				{
					(SelectionManager.selected.target as ViewBase).RequestRemove();
				}
			}
		}

		public virtual void SetPlanXml(string planXml, int objectIdToIsolate = -1, bool editable = true)
		{
			plan = PlannerInterface.LoadPlanXml(planXml, context, null, -1);
		}

		public virtual void IsolatePlanObject(IObjectView planObjectToIsolate, bool editable = true, bool instant = false)
		{
			// In augmented mode nothing is isolated or hidden.
			if (MainController.isAugmented)
				return;
			context.EnterIsolationMode(planObjectToIsolate);
			plan.ActivatePlanObject(planObjectToIsolate);
			plan.ShowActivePlanObjectOnly();
			planObjectToIsolate.interactive = false;
			planObjectToIsolate.editable = editable;
			planObjectToIsolate.measurementEnabled = true;
			// Both handlers are detached again in QuitIsolation.
			planObjectToIsolate.initialConstruction += this.IsolatedPlanObjectFirstConstruction;
			planObjectToIsolate.boundsTarget.boundsUpdate += this.IsolatedPlanObjectBoundsUpdate;
			for (int i = 0; i < deactivateInIsolationMode.Length; i++)
			{
				deactivateInIsolationMode[i].SetActive(false);
			}
		}

		public virtual void QuitIsolation()
		{
			if (context.isolationMode)
			{
				// The position is captured first so the camera can be re-centred on where the
				// isolated object was.
				Vector3 isolatedObjectWorldPosition = context.isolatedObject.viewModel.position;
				IObjectView planObjectInIsolation = context.isolatedObject;
				planObjectInIsolation.interactive = false;
				planObjectInIsolation.initialConstruction -= this.IsolatedPlanObjectFirstConstruction;
				planObjectInIsolation.boundsTarget.boundsUpdate -= this.IsolatedPlanObjectBoundsUpdate;
				planObjectInIsolation = null;
				if (!MainController.isAugmented)
				{
					SelectionManager.ClearSelection();
					if (plan != null)
					{
						Rapi.Interface.LoadCatalogItems();
						plan.ResetActivatePlanObject();
						// Restores the default top pitch; a NaN yaw keeps the current yaw.
						SetBoundsTarget(plan.boundsTarget, false, defaultCameraPitchTop, float.NaN, isolatedObjectWorldPosition);
						PlannerInterface.endInteraction();
					}
				}
				for (int i = 0; i < deactivateInIsolationMode.Length; i++)
				{
					deactivateInIsolationMode[i].SetActive(true);
				}
				// Exited last, because the steps above still read context.isolatedObject.
				context.ExitIsolationMode();
			}
		}

		void IsolatedPlanObjectFirstConstruction()
		{
			MainCamera mainCamera = MainCamera.Instance;
			mainCamera.TriggerTween(0.5f);
			mainCamera.Reset();
		}

		protected virtual void IsolatedPlanObjectBoundsUpdate(IBoundsTarget target)
		{
			// Do nothing.
		}

		public override void ClearContent()
		{
			this.ClearPlan();
		}

		protected virtual void ClearPlan()
		{
			// Isolation is left first, so the isolated object's handlers are detached before the
			// plan is removed.
			QuitIsolation();
			if (plan != null)
			{
				plan.RequestRemove();
				plan = null;
				MaterialDatabase.Clear();
			}
		}

		public override void SetCameraType(CameraController.CameraType type)
		{
			MainCamera mainCamera = MainCamera.Instance;
			// Read before SetController, so it reflects the camera being left.
			bool wasOrtho = mainCamera.currentController.isOrthographic;
			// A one-shot handler that removes itself when the transition ends.
			mainCamera.transitionEnded += this.OnCameraTransitionEnded;
			mainCamera.SetController(type, 0.5f);
			if (type != CameraController.CameraType.Orthogonal)
			{
				context.viewMode = ViewMode.FreePerspective;
			}
			if (type == CameraController.CameraType.FirstPerson && PlanMain.Instance.hasCharacter)
			{
				PlanMain.Instance.SetCharacterInitialTransform();
			}
			if (LightingManager.exists)
			{
				float fogDensity = type == CameraController.CameraType.FirstPerson ? LightingManager.fogDensityNear : LightingManager.fogDensityFar;
				float fogDensityFraction = 0.5f;
				// Leaving orthographic gives density 0 and fraction 0. Entering it gives density 0
				// and fraction 0.5×0.2 = 0.1. Otherwise near fog (first person) or far fog is used
				// at fraction 0.5.
				if (wasOrtho)
				{
					fogDensity = 0f;
					fogDensityFraction = 0f;
				}
				else if (mainCamera.currentController.isOrthographic)
				{
					fogDensity = 0f;
					fogDensityFraction *= 0.2f;
				}
				LightingManager.Instance.SetFogDensity(fogDensity, fogDensityFraction);
			}
		}

		void OnCameraTransitionEnded(CameraController.CameraType type)
		{
			MainCamera.Instance.transitionEnded -= this.OnCameraTransitionEnded;
			// Top view is set only once the transition ends, while the other camera types set free
			// perspective immediately.
			if (type == CameraController.CameraType.Orthogonal)
			{
				context.viewMode = ViewMode.TopOrthogonal;
			}
			// Once the transition ends, a non-orthographic camera gets near or far fog at fraction
			// 0.5.
			if (LightingManager.exists && !MainCamera.Instance.currentController.isOrthographic)
			{
				LightingManager.Instance.SetFogDensity(type == CameraController.CameraType.FirstPerson ? LightingManager.fogDensityNear : LightingManager.fogDensityFar, 0.5f);
			}
		}

		public void SetBoundsTarget(IBoundsTarget target, bool instant = true, float pitch = float.NaN, float yaw = float.NaN, Vector3? center = null)
		{
			base.SetBoundsTarget(target, instant);
			OrbitBoundsCameraController orbitBoundsCamera = MainCamera.Instance.currentController as OrbitBoundsCameraController;
			// Pitch, yaw and centre apply only when the current controller is an orbit bounds
			// controller. A NaN angle or a null centre keeps the existing value.
			if (orbitBoundsCamera)
			{
				if (!float.IsNaN(pitch))
				{
					orbitBoundsCamera.IdealPitch = pitch;
				}
				if (!float.IsNaN(yaw))
				{
					orbitBoundsCamera.IdealYaw = yaw;
				}
				if (center != null)
				{
					orbitBoundsCamera.IdealPanOffset = center.Value;
				}
			}
		}

		protected override void OnSelectionChanged()
		{
			base.OnSelectionChanged();
			UpdateIsolatedPlanObjectMeasurementEnabled();
		}

		void SnappingActiveChanged()
		{
			UpdateIsolatedPlanObjectMeasurementEnabled();
			// When snapping turns off during isolation, the camera re-fits to the isolated
			// object's bounds without an instant jump.
			if (context.isolationMode && !SnapManager.snappingActive)
			{
				MainCamera.Instance.SetBoundsTarget(context.isolatedObject.boundsTarget, false);
			}
		}

		void UpdateIsolatedPlanObjectMeasurementEnabled()
		{
			if (context.isolationMode)
			{
				// Measurements show only while nothing is selected and snapping is inactive.
				context.isolatedObject.measurementEnabled = !SelectionManager.somethingSelected && !SnapManager.snappingActive;
			}
		}

		public override void Quit()
		{
			this.ClearPlan();
			SnapManager.snappingActiveChanged -= this.SnappingActiveChanged;
			base.Quit();
		}
	}
}
