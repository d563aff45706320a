using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Zenderia
{
	public class ObjectView : ViewBase, IObjectView, ISelectable, IObjectIconsUser, IDuplicateable, IConfigurable, IFlipable, IInspectable, IGizmoTarget, IRemoveable
	{
		BoxCollider boxCollider;

		ObjectViewStatic staticView;
		ObjectViewConfigurable configurableView;
		ObjectViewPreloader preloader;
		ObjectViewMissingBox missingBox;
		ObjectViewShadow shadow;
		ObjectViewMeasurement measurement;
		ObjectFloater objectFloater;
		ObjectViewDrag dragComponent;

		protected Selectable selectable;
		ObjectView2d view2d;
		ObjectView2dWallSection view2dWallSection;
		ObjectViewClickHandler clickHandler;
		ObjectViewPlanElement planElement;

		public IObjectViewModel viewModel{get;private set;}

		public event UnityAction initialConstruction;

		public Transform contentRoot{get;private set;}

		/// <summary>
		/// For the parent view to inform about a change in the shadows visibility.
		/// </summary>
		public event UnityAction<bool> visibilityChanged;

		/// <summary>
		/// If false the object view is completely invisible..
		/// </summary>
		/// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
		public override bool visible
		{
			get
			{
				// Effective visibility needs both the object's own flag and its parent's.
				return _visible && _parentVisible;
			}

			set
			{
				if(_visible != value)
				{
					_visible = value;
					// While the parent is hidden the own flag changes silently; the next parent
					// change applies it.
					if(_parentVisible)
					{
						UpdateVisibility();
					}
				}
			}
		}

		public bool parentVisible
		{
			get
			{
				return _parentVisible;
			}

			set
			{
				if(_parentVisible != value)
				{
					_parentVisible = value;
					UpdateVisibility();
				}
			}
		}

		private bool _parentVisible = true;

		private void UpdateVisibility()
		{
			if(visibilityChanged != null)
			{
				visibilityChanged(visible);
			}

			EnsureView();	
			EnsureBoxCollider();
		}

		BoundsTarget _boundsTarget;
		public IBoundsTarget boundsTarget
		{
			get
			{
				// Created lazily with its box resting on the pivot, e.g. dimensions (1,2,1) give
				// centre (0,1,0).
				if (_boundsTarget == null) {
					var boundsTarget = gameObject.AddComponent<BoundsTarget>();
					var s = viewModel.dimensions;
					boundsTarget.bounds = new Bounds(new Vector3(0, s.y / 2, 0), s);
					_boundsTarget = boundsTarget;
				}
				return _boundsTarget;
			}
		}

		/// <summary>
		/// Determines whether the object should be handled as a collider with the avatar.
		/// </summary>
		/// <value><c>true</c> if physical collision should be calculated; otherwise, <c>false</c>.</value>
		public bool collideWithAvatar
		{
			get
			{
				// Wall sections never collide with the avatar.
				if(viewModel.isWallSection)
				{
					return false;
				}

				float bottomOfObject = viewModel.position.y;

				// Collides only when the object starts below 1.58 and, allowing 0.02 tolerance,
				// reaches at least 1.6, e.g. y 0 with height 1.7 reaches 1.68 and collides.
				return bottomOfObject < 1.58f && bottomOfObject + viewModel.dimensions.y - .02f >= 1.6f;
			}
		}

		public bool measurementEnabled
		{
			get
			{
				return measurement != null && measurement.measurementEnabled;
			}

			set
			{
				// The first enabling request only adds the component; its own default enabled
				// state applies.
				if(measurement == null)
				{
					if(value)
					{
						measurement = gameObject.AddComponent<ObjectViewMeasurement>();
					}
				}
				else
				{
					measurement.measurementEnabled = value;
				}
			}
		}

		#region Shadow

		/// <summary>
		/// NaN never equals any value, so the first dimension check always counts as a change.
		/// </summary>
		Vector3 dimensions = new Vector3(float.NaN, float.NaN, float.NaN);

		/// <summary>
		/// Should a shadow be shown? The shadow is visible if the object is visible, larger than 5cm is vertical direction
		/// and doesn't hover in the air.
		/// </summary>
		/// <value><c>true</c> if shadow should be shown; otherwise, <c>false</c>.</value>
		bool shadowVisible
		{
			get
			{
				// Shadow only for objects whose base is at most 1 high and that are taller than
				// 0.05.
				return viewModel.position.y <= 1 && viewModel.dimensions.y > .05f && visible;
			}
		}

		#endregion

		public bool loadingErrorOccured
		{
			get
			{
				return missingBox != null;
			}
		}

		protected bool showPreloader
		{
			get
			{
				return !viewModel.isWallSection;
			}
		}

		public ObjectViewConfigurable GetConfigurable()
		{
			return configurableView;
		}

		public ObjectViewStatic GetStaticView()
		{
			return staticView;
		}

		public ObjectViewPlanElement GetPlanElement()
		{
			return planElement;
		}

		#region Interface

		public void Init(IObjectViewModel viewModel, IContext context, PlanView planView, Transform parent, bool visible = true, bool interactive = true)
		{
			this.viewModel = viewModel;
			SetViewModelInterface(viewModel);

			_visible = visible;
			_interactive = interactive;

			if(planView != null)
			{
				planElement = gameObject.AddComponent<ObjectViewPlanElement>();
				planElement.Init(viewModel as PlanElementViewModel, planView);
			}

			transform.SetParent(parent, false);

			UpdateTransform();
			// Augmented views get a separate child as content root so floating can move the
			// content without moving the object's own transform.
			if(context.viewType == ViewType.Augmented)
			{
				GameObject contentRootGameObject = new GameObject("contentRoot");
				contentRootGameObject.transform.SetParent(transform, false);
				contentRoot = contentRootGameObject.transform;
			}
			else
			{
				contentRoot = transform;
			}

			// Wall sections use the WallSection layer, other objects the Furniture layer.
			gameObject.layer = viewModel is WallSectionViewModel ? Layer.WallSection : Layer.Furniture;

			if(viewModel.objectType == Rapi.ObjectType.Door)
			{
				gameObject.AddComponent<ObjectViewDoor>();
			}

			EnsureView();	

			// Set after EnsureView and before the collider so the collider is created with real
			// dimensions, not NaN.
			dimensions = viewModel.dimensions;
			EnsureBoxCollider();
			EnsurePreloader();
			SetInteraction();

			// Collider size is recomputed for objects that block the avatar when an existing
			// collider was kept.
			if(!MainController.isAugmented && !(viewModel is WallSectionViewModel) && collideWithAvatar && EnsureBoxCollider())
			{
				UpdateBoxColliderSize();
			}

			// Handlers are removed again in OnRemove; skipping that would leave the context
			// calling a destroyed view.
			context.editableChanged += Context_editableChanged;
			context.viewModeChanged += Context_viewModeChanged;
			context.enterIsolationMode += Context_enterIsolationMode;
			context.exitIsolationMode += Context_exitIsolationMode;
		}

		protected override void UpdateView()
		{
			float oldY = transform.localPosition.y;
			// Read before the transform update to compare against the stored dimensions.
			Vector3 newDimensions = viewModel.dimensions;

			UpdateTransform();

			bool dimensionsChanged = CheckUpdateDimensions(newDimensions);

			// at the beginning the view might be loaded in 2d and then replaced with the 3d object view
			bool doShadow = !viewModel.isConfigurable || configurableView.firstConstructionEnded;

			// while object is dragged it should not update the shadow so no jumping or hopping happens
			doShadow &= dragComponent == null || !dragComponent.isDragged;

			bool hasShadow = shadowVisible;

			if(hasShadow && doShadow)
			{
				// A freshly created shadow already has the current height and size, so it is not
				// updated again.
				doShadow = ! EnsureShadow();
			}

			if(shadow != null)
			{
				shadow.enabled = hasShadow;

				if(doShadow)
				{
					Vector3 newPosition = viewModel.position;
					// Only a changed height moves the shadow, to avoid needless updates.
					if(newPosition.y != oldY)
					{
						shadow.UpdateHeight(newPosition.y);
					}

					if(dimensionsChanged)
					{
						shadow.UpdateSize(MeshUtils.V3toV2(newDimensions));
					}
				}
			}

			base.UpdateView();
		}

		public void UpdateTransform()
		{
			transform.localPosition = viewModel.position;
			transform.localEulerAngles = new Vector3(0, viewModel.rotation, 0);

			if(staticView != null)
			{
				staticView.UpdateTransformAndColor();
			}
		}

		public void RemovePreloader(bool instant = false, bool destroy = true)
		{
			if(preloader != null)
			{
				preloader.RemovePreloader(instant, destroy);
				preloader = null;
			}
		}

		public void HidePreloader()
		{
			if(preloader != null)
			{
				preloader.enabled = false;
			}
		}

		/// <summary>
		/// Checks the update dimensions and updates the box collider and dimension variable if that happened.
		/// </summary>
		/// <remarks>
		/// It might happen that the whole object doesn't get updated, but instead a specific property 
		/// of the object might be changed just because the 3d object doesn't handle such changes on its own.
		/// Use this method in an UpdateView override for that
		/// </remarks>
		public void UpdateDimensions(Vector3 newDimensions)
		{
			CheckUpdateDimensions(newDimensions);
		}

		/// <summary>
		/// See <see cref="UpdateDimensions"/>
		/// </summary>
		bool CheckUpdateDimensions(Vector3 newDimensions)
		{
			// Exact vector comparison; any change resizes the collider and bounds together.
			bool updateDimensions = dimensions != newDimensions;

			if(updateDimensions)
			{
				var v = newDimensions;
				dimensions = v;
				if(boxCollider != null)
				{
					UpdateBoxColliderSize();
				}
				if(_boundsTarget != null) {
					_boundsTarget.bounds = new Bounds(new Vector3(0, v.y / 2, 0), v);
				}

			}

			return updateDimensions;
		}

		public void UpdateShadowSize(Vector2 size)
		{
			if(shadow != null)
			{
				shadow.Init(size);
			}
		}

		#endregion

		#region BoxCollider

		/// <summary>
		/// Creates the box collider if it wasn't set up already, also enables it if it has to be visible.
		/// </summary>
		/// <returns><c>false</c> if a new box collider was created, <c>true</c> if not.</returns>
		bool EnsureBoxCollider()
		{
			// Returns false only when a collider was just created, so callers can skip a second
			// resize.
			bool boxColliderEnabled = this.boxColliderEnabled;
			if(boxCollider == null)
			{
				if(boxColliderEnabled)
				{
					boxCollider = gameObject.AddComponent<BoxCollider>();
					UpdateBoxColliderSize();
					return false;
				}
			}
			else
			{
				boxCollider.enabled = boxColliderEnabled;
			}

			return true;
		}

		bool boxColliderEnabled
		{
			get
			{
				// No collider while hidden or editable; otherwise needed for clicks, avatar
				// collision or clicking the missing box.
				return visible && !_editable && (_interactive || collideWithAvatar || loadingErrorOccured);
			}
		}

		/// <summary>
		/// Updates the size of the box collider.
		/// </summary>
		void UpdateBoxColliderSize()
		{
			if(boxCollider != null)
			{
				// so since the avatar is a collider as well trying to set the size and center
				// would force it to move out of the way. The following assumes that no objects
				// will be moved just by calculating and updating their collider values
				bool affectedByAvatar = collideWithAvatar;

				// The centre is raised half the height so the box sits on the pivot; wall sections
				// use the top of wall height instead.
				boxCollider.size = dimensions;
				float yShift = dimensions.y / 2f;
				if (viewModel.isWallSection) {
					yShift = GetTopOfWallPosition();
				}
				boxCollider.center = new Vector3(0, yShift, 0);
				// Objects that do not block the avatar become triggers so they still catch clicks
				// without pushing it.
				boxCollider.isTrigger = !affectedByAvatar;
			}
		}

		public float GetTopOfWallPosition() {
			WallSectionViewModel wallSectionViewModel = viewModel as WallSectionViewModel;
			if (wallSectionViewModel != null && wallSectionViewModel.wall != null) {
				return wallSectionViewModel.topOfWallPosition.y;
			}
			return 0;
		}

		#endregion

		#region click handling

		void SetInteraction()
		{
			// A failed load still allows clicking so the missing box can react.
			bool active = interactive && Context.active.editable;

			bool allowClick = active || loadingErrorOccured;

			EnsureBoxCollider();
			EnableClick(allowClick);
			EnableSelectable(active);
			EnableDragGesture(active);
		}

		void EnableClick(bool enable = true)
		{
			if(clickHandler != null)
			{
				clickHandler.enabled = enable;
			}
			else if(enable)
			{
				clickHandler = gameObject.AddComponent<ObjectViewClickHandler>();
			}
		}

		void EnableSelectable(bool enable = true)
		{
			if(selectable != null)
			{
				selectable.enabled = enable;
			}
			else if(enable)
			{
				selectable = gameObject.AddComponent<Selectable>();
				selectable.target = this;
			}
		}

		#endregion

		void OnView2dLoadingDone()
		{
			view2d.loadingDone -= OnView2dLoadingDone;
			// Hides the 2D preloader without destroying it.
			RemovePreloader(false, false);
		}

		void OnStaticViewLoadingDone()
		{
			staticView.loadingDone -= OnStaticViewLoadingDone;

			if(shadowVisible)
			{
				EnsureShadow();
			}
			RemovePreloader();

			// since the object loaded eventually loaded we need to remove the error box if there was one
			if(loadingErrorOccured)
			{
				// A late successful load replaces the error box.
				missingBox.Remove();
				missingBox = null;
			}

			if(view2d != null)
			{
				Destroy(view2d);
				view2d = null;
			}
		}

		/// <summary>
		/// Lifts this instance, nice graphical trick for editing objects in mr.touch modes.
		/// </summary>
		public void Lift()
		{
			// Floating only applies in the augmented view, where contentRoot is a separate child.
			if(Context.active.viewType == ViewType.Augmented)
			{
				if(objectFloater == null)
				{
					objectFloater = gameObject.AddComponent<ObjectFloater>();
				}
				objectFloater.SetTarget(contentRoot);
				objectFloater.SetDimensions(dimensions);
				objectFloater.floating = true;
			}
		}

		/// <summary>
		/// Stops the floating started by <see cref="Lift"/>.
		/// </summary>
		public void UnLift()
		{
			if(objectFloater != null)
			{
				objectFloater.floating = false;
			}
		}

		void Context_editableChanged(IContext context)
		{
			interactive = context.editable;
			SetInteraction();
		}

		void Context_enterIsolationMode(IContext context, IObjectView isolatedObject)
		{
			// The isolated object becomes editable instead of interactive; every other object is
			// hidden.
			if(isolatedObject == this)
			{
				interactive = false;
				editable = true;
				SetInteraction();

				if(configurableView != null)
				{
					configurableView.SetEditable(true);
				}
			}
			else
			{
				visible = false;
			}
		}

		void Context_exitIsolationMode(IContext context, IObjectView isolatedObject)
		{
			// Non-isolated objects are shown again; the isolated one returns to the context's
			// editability.
			if(isolatedObject == this && configurableView != null)
			{
				configurableView.SetEditable(false);

				interactive = context.editable;
				editable = false;
				SetInteraction();
			}
			else
			{
				visible = true;
			}
		}

		void OnConfigurableFirstConstructionDone()
		{
			RemovePreloader(false, true);

			if(shadowVisible)
			{
				EnsureShadow();
			}

			if(initialConstruction != null)
			{
				initialConstruction();
			}

			// Subscribed only after the first construction so earlier configuration events do not
			// resize the collider.
			configurableView.configurationUpdated += OnConfigurationUpdated;
		}

		void OnConfigurationUpdated()
		{
			CheckUpdateDimensions(viewModel.dimensions);
			if(shadow != null)
			{
				shadow.UpdateShadowPlane();
			}
		}

		void EnsurePreloader()
		{
			if(preloader == null && visible && showPreloader)
			{
				preloader = gameObject.AddComponent<ObjectViewPreloader>();
				preloader.Init(shadowVisible);
			}
		}

		void EnsureMissingBox()
		{
			if(!viewModel.isWallSection && missingBox == null)
			{
				missingBox = gameObject.AddComponent<ObjectViewMissingBox>();
				missingBox.Init();
			}
		}

		void EnsureView()
		{
			if(viewModel.isConfigurable)
			{
				if(configurableView == null)
				{
					configurableView = gameObject.AddComponent<ObjectViewConfigurable>();
					configurableView.Init();
					configurableView.firstConstruction += OnConfigurableFirstConstructionDone;
				}
			}
			else
			{
				if(viewModel.context.viewMode == ViewMode._2d)
				{
					EnsureView2d();
				}
				else
				{
					if(EnsureStaticView())
					{
						EnsurePreloader();
					}
				}
			}
		}

		void EnsureView2d()
		{
			if(viewModel.isWallSection)
			{
				if(view2dWallSection == null)
				{
					view2dWallSection = gameObject.AddComponent<ObjectView2dWallSection>();
					view2dWallSection.Init(true, true);
				}
			}
			else if(view2d == null && staticView == null)
			{
				view2d = gameObject.AddComponent<ObjectView2d>();
				view2d.loadingDone += OnView2dLoadingDone;
				view2d.Init();
			}
		}

		bool EnsureStaticView()
		{
			if(staticView == null)
			{
				staticView = gameObject.AddComponent<ObjectViewStatic>();
				staticView.loadingDone += OnStaticViewLoadingDone;
				staticView.Init();
				return true;
			}
			return false;
		}

		bool EnsureShadow()
		{
			if(shadow == null)
			{
				Vector2 dim = MeshUtils.V3toV2(viewModel.dimensions);

				shadow = gameObject.AddComponent<ObjectViewShadow>();
				shadow.Init(dim);
				return true;
			}
			return false;
		}


		void Context_viewModeChanged(IContext context)
		{
			// Interaction is enabled only in the top orthogonal view.
			bool newInteraction = context.viewMode == ViewMode.TopOrthogonal;

			if(newInteraction != interactive)
			{
				interactive = newInteraction;
				SetInteraction();
			}

			if(!viewModel.isConfigurable)
			{
				bool view2dActive = context.viewMode == ViewMode.TopOrthogonal;

				if(view2d != null)
				{
					view2d.enabled = view2dActive;
				}
				if(view2dWallSection != null)
				{
					view2dWallSection.enabled = view2dActive;
				}

				// Leaving 2D starts loading the static model if it was never loaded.
				if(visible && !view2dActive)
				{
					if(EnsureStaticView())
					{
						EnsurePreloader();
					}
				}
			}
		}

		void OnLoadingDone()
		{
		}

		public void OnLoadingError()
		{
			RemovePreloader();
			EnsureMissingBox();
		}

		#region dragging callbacks

		/// <summary>
		/// Callback for the ObjectViewDrag component to understand that the object is being dragged
		/// </summary>
		public void OnBeginDrag()
		{
			MainController.currentAppMain.OnPlanElementDragStart();
			SelectionManager.RequestSelection(selectable);
			Lift();
		}

		/// <summary>
		/// there is no OnDrag after the ObjectViewDrag since the view, as it stands now, can control its data more carefully
		/// </summary>
		public void OnEndDrag()
		{
			if(shadow != null)
			{
				shadow.UpdateHeight(viewModel.position.y);
			}
			UnLift();
			MainController.currentAppMain.OnPlanElementDragEnd();
		}

		#endregion

		#region Drag setup & callbacks
		/// <summary>
		/// Component for the root to communicate new positions or rotations as result of a drag or rotation gesture
		/// </summary>
		public void OnDragSetPosition(Vector3 position)
		{
			// Converts the world drag position into the parent's space, since the view model holds
			// local positions.
			viewModel.position = transform.parent.InverseTransformPoint(position);
		}

		public void OnDragSetRotation(float rotation)
		{
			viewModel.rotation = rotation;
		}

		bool isDragged
		{
			get
			{
				return dragComponent != null && dragComponent.isDragged;
			}
		}

		/// <summary>
		/// Looks for the ObjectViewDrag component or creates one if the given flag is true
		/// Also enables or disables the functionality by setting the component's 'enabled' property
		/// </summary>
		private void EnableDragGesture(bool enable = true)
		{
			dragComponent = GetComponent<ObjectViewDrag>();

			if(dragComponent == null && enable)
			{
				dragComponent = gameObject.AddComponent<ObjectViewDragRotate>();
			}
			if(dragComponent != null)
			{
				dragComponent.enabled = enable;
			}
		}
		#endregion

		#region click handling

		/// <summary>
		/// Callback for the ObjectViewClickHandler, resonsible for checking if we are in the middle of a click, 
		/// then selecting the object the click was pointed at
		/// </summary>
		public override bool OnClick()
		{
			// Returns false when the click was handled, by the missing box or the selection.
			bool result = true;

			// so see if we click on a missing box to select a more fitting material
			if(loadingErrorOccured)
			{
				missingBox.OnClick();
				MainController.ShowMemoryWarning(true, Localization.GetLocalizedString(MainController.memoryShortage ? "LowMemoryWarning" : "LoadObjectError"));
				result = false;
			}

			if (selectable != null)
			{
				MainController.currentAppMain.OnRequestSelection(selectable);
				result = false;
			}

			return result;
		}

		/// <summary>
		/// ObjectViewClickHandler gives feedback on the "press down" gesture
		/// </summary>
		public void OnPointerDown()
		{
			Lift();
		}

		/// <summary>
		/// ObjectViewClickHandler gives feedback on the "press up" gesture
		/// </summary>
		public void OnPointerUp()
		{
			UnLift();
		}
		#endregion

		#region ISelectable implementation forwards
		public void Selected()
		{
			if(planElement != null)
			{
				planElement.Selected();
			}
		}

		public void Deselected()
		{
			// the palcement gizmo is disabled here - it shouldn't stay placed in its last position
			// next time the object (or a new one) is selected it will be placed either exactly above the object's pivot point or where the object was lastly placed
			PlanObjectGizmo.DisableForTarget(viewModel);
		}

		public void SelectImminent()
		{
		}

		public void SelectFailed()
		{
		}

		public void DeselectImminent()
		{
			// the placement gizmo has to disappear immediately when user taps on any other object
			// otherwise it will be placed on the old position for a moment, which feels awkward
			PlanObjectGizmo.DisableForTarget(viewModel);
		}

		public void DeselectFailed()
		{
			// if Deselected was blocked, deselect failure means that the old object will stay selected and gizmo can be placed back
			 PlanObjectGizmo.PlacePlanObjectGizmo(viewModel);
		}
		#endregion

		#region IObjectIconsUser implementation
		
		public Vector2? objectIconsPosition
		{
			get
			{
				// Icons go at the collider's top right front corner, so a collider must exist.
				Vector3 pos = boxCollider.size * 0.5f;
				pos.z *= -1;
				return MainCamera.Instance.GetScreenPosition(transform.localPosition + boxCollider.center + pos) * MainController.guiScaleInverse;
			}
		}

		public ObjectIconsMenu.ObjectIconFeature GetFeatures()
		{
			return viewModel.GetFeatures();
		}

		public void RequestFlip()
		{
			viewModel.RequestFlip();
		}

		public void RequestInspector()
		{
			viewModel.RequestInspector();
		}

		public void RequestDuplicate()
		{
			viewModel.RequestDuplicate();
		}

		public void RequestConfigure()
		{
			Zenderia.Planner.PlannerInterface.RequestIsolationMode(viewModel);
		}

		#endregion

		#region IGizmoTarget

		public Vector3 GetGizmoPosition2d()
		{
			Vector3 pos = viewModel.position;
			// Gizmo height comes from whichever 2D view is active, else from the object's height.
			if(view2d != null && view2d.enabled)
			{
				pos.y += view2d.GetView2dHeight();
			}
			else if(view2dWallSection != null && view2dWallSection.enabled)
			{
				pos.y += view2dWallSection.GetView2dHeight();
			}
			else
			{
				pos.y += viewModel.dimensions.y;
			}
			return pos;
		}

		public Vector3 GetGizmoPosition(Camera camera)
		{
			// Shifts the gizmo sideways by 15% of width plus depth, e.g. 1 and 1 give 0.3, at a
			// third of the height.
			float extraSide = (dimensions.x + dimensions.z) * 0.15f;
			return transform.TransformPoint(new Vector3(0, dimensions.y * 0.33f, 0)) 
			+ camera.transform.right * extraSide;
		}
		#endregion

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Unsubscribes so the configurable component cannot call back into a destroyed view.
			if(configurableView != null)
			{
				configurableView.firstConstruction -= OnConfigurableFirstConstructionDone;
				configurableView.configurationUpdated -= OnConfigurationUpdated;
				configurableView = null;
			}
			// A configured object of its own (Object view, AR) goes with its view.
			if(viewModel is ConfigurableObjectViewModel)
			{
				Configurator.ConfiguratorInterface.UnRegisterComponentPlanObject((ConfigurableObjectViewModel)viewModel);
			}
		}

		public override void OnRemove()
		{
			base.OnRemove();
			if(viewModel != null && viewModel.context != null) {
				viewModel.context.editableChanged -= Context_editableChanged;
				viewModel.context.viewModeChanged -= Context_viewModeChanged;
				viewModel.context.enterIsolationMode -= Context_enterIsolationMode;
				viewModel.context.exitIsolationMode -= Context_exitIsolationMode;
			}
			RemovePreloader();

			if(shadow != null)
			{
				shadow.RemoveShadowPlane();
				shadow = null;
			}

			Destroy(gameObject);
		}

		#region IObjectView

		T[] IObjectView.GetComponents<T>()
		{
			return GetComponents<T>();
		}

		#endregion
	}
}
