/*
 * Builds one furniture component's geometry from mesh data supplied by the configurator, keeps its
 * bounds and colliders in step with that geometry, and lets nested components be dragged onto snap
 * hints. A rebuild must run BeginConstruction, then any number of AddMesh calls, then
 * EndConstruction: AddMesh records each mesh's material key in the ComponentCreationContext that
 * exists only between those two calls, and EndConstruction uses the recorded indices to assign one
 * material per group. Dock and Undock keep the parent's children list current; interaction
 * toggling and recursive UnInit walk that list. The static draggedComponent is shared by all
 * instances, so only one component is dragged at a time.
 */
namespace Zenderia.Configurator {

	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.EventSystems;

	/// <summary>
	/// <see cref="ComponentView"/> is a proxy for the plan component view object.
	/// It is responsible for acting as drag and drop prefab, and deals with
	/// mesh creation and destruction mainly.
	/// </summary>
	public class ComponentView : MonoBehaviour, IBoundsTarget, ISnapable, ISelectable, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler {
		
		/// <summary>
		/// destroyed is raised at the end of UnInit while the object still exists; boundsUpdate is
		/// raised each time the local bounds are recomputed.
		/// </summary>
		public event BoundsTarget.BoundsTargetAction destroyed;
		public event BoundsTarget.BoundsTargetAction boundsUpdate;

		/// <summary>
		/// Set in OnBeginDrag and cleared in OnEndDrag; OnDrag and OnEndDrag use it to tell whether
		/// this instance owns the current drag.
		/// </summary>
		public static ComponentView draggedComponent { get; private set; }

		const float DEFAULT_BEVEL_WIDTH = 0.002f;

		/// <summary>
		/// Whether to show the component on-screen.
		/// </summary>
		public bool visible {
			get { return _visible; }
			// Renderers are switched only when the value changes; AddMesh reads _visible, so
			// meshes added later start in the same state.
			set {
				if ( _visible != value ) {
					RendererUtils.SetAllRenderersEnabled( value, transform, ( int )Layer.CombinedFurnitureMask );
					_visible = value;
				}
			}
		}

		/// <summary>
		/// Whether to enable interaction on the component.
		/// </summary>
		public bool interactive {
			get { return _interactable; }
			// Mesh colliders and the box collider are both set here; the box collider can also be
			// set from EndConstruction.
			set {
				if ( _interactable != value ) {
					_interactable = value;
					EnableInteractionOnColliders( _interactable );
					if ( boxCollider != null ) {
						// always sync (might be disabled without _interactable being affected)
						boxCollider.enabled = _interactable;
					}
				}
			}
		}

		/// <summary>
		/// Key passed to the configurator in OnMetaUpdate to fetch this component's transform.
		/// </summary>
		public int id;

		/// <summary>
		/// If a plan view object (e.g. floor or wall) is attached to this view, this variable is set.
		/// </summary>
		public ObjectViewConfigurable componentPlanObject;

		bool isBeingDragged {
			get { return draggedComponent == this; }
		}

		private bool _visible = true;
		private bool _interactable;

		/// <summary>
		/// Components docked onto this one, kept by Dock and Undock and walked by interaction
		/// toggling and recursive UnInit.
		/// </summary>
		List<ComponentView> children = new List<ComponentView>();
		/// <summary>
		/// Non-null only between BeginConstruction and EndConstruction; AddMesh depends on it.
		/// </summary>
		private ComponentCreationContext context;
		/// <summary>
		/// Created once, on first EndConstruction, and resized from _combinedBounds on later
		/// passes.
		/// </summary>
		private BoxCollider boxCollider;

		/// <summary>
		/// Cached by GetCombinedMesh and destroyed by Clear, so a rebuild yields a fresh combined
		/// mesh.
		/// </summary>
		Mesh combinedMesh;

		/// <summary>
		/// True if the component is not parented by another component.
		/// False if parented by another view, like e.g. drawers, doors, etc.
		/// </summary>
		public bool isRoot {
			// Root components never start a drag; their pointer events go to GlobalEventHandler
			// instead.
			get { return componentPlanObject != null; }
		}

		public Selectable selectable {
			get { return GetComponent<Selectable>(); }
		}

		/// <summary>
		/// Local dimensions of the component.
		/// </summary>
		public Vector3 localDimensions { get { return localBounds.size; } }

		/// <summary>
		/// Holds only the mesh colliders built lazily from meshFilterRenderers, not the box
		/// collider.
		/// </summary>
		List<Collider> colliders = new List<Collider>();

		/// <summary>
		/// One entry per AddMesh call; the source for lazily built mesh colliders.
		/// </summary>
		List<MeshFilterRenderer> meshFilterRenderers = new List<MeshFilterRenderer>();

		/// <summary>
		/// Set after Clear or UnInit so the next EnableInteractionOnColliders rebuilds mesh
		/// colliders from the current meshes.
		/// </summary>
		bool meshCollidersInvalid = true;

		/// <summary>
		/// Null means stale; the localBounds getter recomputes it on the next read.
		/// </summary>
		Bounds? _localBounds = null;

		/// <summary>
		/// Union of the bounds of the meshes added since BeginConstruction; null until the first
		/// AddMesh of a pass.
		/// </summary>
		Bounds? _combinedBounds = null;

		/// <summary>
		/// The local bounds of the component (excluding child-components, i.e. drawers, doors, etc.).
		/// </summary>
		public Bounds localBounds {
			get {
				if ( !_localBounds.HasValue ) UpdateLocalBounds();
				return _localBounds.Value;
			}
		}

		/// <summary>
		/// Proxy property for <see cref="localBounds"/>.
		/// </summary>
		public Bounds bounds {
			get { return localBounds; }
		}

		/// <summary>
		/// The parent furniture-object that this component is attached to or null if unparented.
		/// </summary>
		public ObjectView parentObject {
			get {
				// Non-null only when the direct transform parent carries an ObjectView.
				if ( transform.parent != null )
					return transform.parent.GetComponent<ObjectView>();
				else
					return null;
			}
		}

		/// <summary>
		/// The parent component if this component is nested, null otherwise.
		/// </summary>
		public ComponentView parentComponent {
			get;
			private set;
		}

		/// <summary>
		/// The returned scale is ignored, and nothing changes if the configurator reports no
		/// transform for this id.
		/// </summary>
		public void OnMetaUpdate() {
			Vector3 pos, rot, scale;
			if ( ConfiguratorInterface.GetPlanComponentTransform( id, out pos, out rot, out scale ) ) {
				transform.localPosition = pos;
				transform.localEulerAngles = rot;
			}
		}

		/// <summary>
		/// Recurses through children, so every component docked below this one gets the same state.
		/// </summary>
		public void EnableInteractionOnChildren( bool enable = true ) {
			EnableInteraction( enable );
			foreach ( var c in children ) {
				c.EnableInteractionOnChildren( enable );
			}
		}

		void EnableInteraction( bool enable = true ) {
			EnableDrag( enable );
			interactive = enable;
		}

		void EnableInteractionRecursive( bool enable = true ) {
			EnableInteraction( enable );
			EnableInteractionOnChildren( enable );
		}

		void EnableInteractionOnColliders( bool enable = true ) {
			// Mesh colliders are built only while this behaviour is enabled; otherwise the flag
			// stays set and a later call builds them. Existing colliders are then enabled or
			// disabled in all cases.
			if ( enabled && meshCollidersInvalid ) {
				foreach ( var mfr in meshFilterRenderers ) {
					AddMeshCollider( mfr.meshRenderer.gameObject, mfr.meshFilter.sharedMesh );
				}
				meshCollidersInvalid = false;
			}
			foreach ( var c in colliders ) {
				c.enabled = enable;
			}
		}

		/// <summary>
		/// Runs from the localBounds getter, so reading bounds after an invalidation also notifies
		/// boundsUpdate listeners.
		/// </summary>
		void UpdateLocalBounds() {
			_localBounds = MeshUtils.CalculateBoundsLocal( gameObject, ( int )Layer.CombinedFurnitureMask, false );
			if ( boundsUpdate != null ) boundsUpdate( this );
		}

		void LocalBoundsChanged() {
			// Only invalidates; the recomputation and the boundsUpdate event happen on the next
			// read of localBounds.
			_localBounds = null;
		}

		public Vector3 center { get { return transform.TransformPoint( localBounds.center ); } }
		public float height { get { return localDimensions.y; } }
		public float width { get { return localDimensions.x; } }
		public float depth { get { return localDimensions.z; } }
		public Quaternion rotation { get { return transform.rotation; } }

		public bool Contains( Vector3 globalPosition ) {
			return localBounds.Contains( transform.InverseTransformPoint( globalPosition ) );
		}

		public bool Contains( Vector3 globalPosition, float offset ) {
			// Each local dimension grows by offset around the same center, clamped at zero.
			// Example: size (0.6, 0.8, 0.4) with offset -0.5 gives (0.1, 0.3, 0), so half the
			// offset applies on each side.
			var lb = localBounds;
			var dim = localDimensions;
			dim.x = Mathf.Max( 0, dim.x + offset );
			dim.y = Mathf.Max( 0, dim.y + offset );
			dim.z = Mathf.Max( 0, dim.z + offset );
			lb.size = dim;
			return lb.Contains( transform.InverseTransformPoint( globalPosition ) );
		}

		public Vector3 ClosestPointInside( Vector3 reference ) {
			// The point is clamped to the box in local space and mapped back, so rotation and
			// scale of the component are respected.
			return transform.TransformPoint( localBounds.ClosestPoint( transform.InverseTransformPoint( reference ) ) );
		}

		public Vector3 ClosestPointInside( Vector3 reference, float offset ) {
			var lb = localBounds;
			var dim = localDimensions;
			dim.x = Mathf.Max( 0, dim.x + offset );
			dim.y = Mathf.Max( 0, dim.y + offset );
			dim.z = Mathf.Max( 0, dim.z + offset );
			lb.size = dim;
			return transform.TransformPoint( lb.ClosestPoint( transform.InverseTransformPoint( reference ) ) );
		}

		public void OnPointerClick( PointerEventData eventData ) {
			// Clicks that end a drag and multi-touch gestures are ignored; a non-interactive
			// component passes the click on to the global handler.
			if ( isBeingDragged || Input.touchCount > 1 ) {
				return;
			}
			if ( !interactive ) {
				GlobalEventHandler.Instance.OnPointerClick( eventData );
				return;
			}

			MainController.currentAppMain.OnRequestSelection( selectable );
		}

		Plane dragPlane;
		bool dragPlaneDirty;
		SnapHint dragCurrentSnapHint;
		Vector3 dragStartPosition;
		Quaternion dragStartRotation;
		Camera dragCamera;

		public void OnBeginDrag( PointerEventData eventData ) {
			// A drag starts only for a nested, interactive component, with single touch and no
			// snapping already running; every other case is forwarded.
			if ( isRoot || !interactive || SnapManager.snappingActive || Input.touchCount > 1 ) {
				GlobalEventHandler.Instance.OnBeginDrag( eventData );
				return;
			}

			draggedComponent = this;

			// The start pose is restored in OnEndDrag if the drop finds no snap hint.
			dragStartPosition = transform.position;
			dragStartRotation = transform.rotation;
			dragPlaneDirty = true;
			// dragCamera still holds whatever an earlier drag left; if it is null the plane stays
			// dirty and OnDrag builds it once the camera has been resolved below.
			UpdateDragPlane( eventData );
			EnableOver( false );
			SnapManager.AbortSnapping();
			SnapManager.ActivateSnapping( this, true, transform );
			MainController.currentAppMain.OnActivateDockHints( this );

			// The camera is taken from the current raycast, then the press raycast, then the main
			// camera, in that order.
			if ( eventData.pointerCurrentRaycast.module != null ) {
				dragCamera = eventData.pointerCurrentRaycast.module.eventCamera;
			}
			if ( dragCamera == null ) {
				if ( eventData.pointerPressRaycast.module != null ) {
					dragCamera = eventData.pointerPressRaycast.module.eventCamera;
				}
			}
			if ( dragCamera == null && MainCamera.exists ) {
				dragCamera = MainCamera.Instance.camera;
			}
			if ( dragCamera == null ) {
				Debug.LogError( "Couldn't determine drag camera" );
			}

			// Interaction on this component and its docked children stays off for the whole drag
			// and is switched back on in OnEndDrag.
			EnableInteractionRecursive( false );
		}

		/// <summary>
		/// Called while dragging.
		/// </summary>
		/// <param name="eventData">event data</param>
		public void OnDrag( PointerEventData eventData ) {
			// Only the instance that began the drag moves; every other drag event goes to the
			// global handler.
			if ( isRoot || !isBeingDragged ) {
				GlobalEventHandler.Instance.OnDrag( eventData );
				return;
			}

			if ( dragPlaneDirty ) UpdateDragPlane( eventData );

			Ray cameraRayAtMousePosition = dragCamera.ScreenPointToRay( eventData.position );
			Vector3 dragTarget = Vector3.zero;
			float rayPlaneIntersectionDistance;
			// The plane passes through the start position facing the camera's forward axis, so the
			// component follows the pointer at a fixed depth; with no hit, dragTarget stays at the
			// origin.
			if ( dragPlane.Raycast( cameraRayAtMousePosition, out rayPlaneIntersectionDistance ) ) {
				dragTarget = cameraRayAtMousePosition.GetPoint( rayPlaneIntersectionDistance );
			}
			// A target below the floor is replaced by the pointer ray's hit on the plane y = 0.
			if ( dragTarget.y < 0 ) {
				cameraRayAtMousePosition.IntersectRayYPlane( 0 /* planeY at floor height */, out dragTarget );
			}

			transform.position = dragTarget;
			// The rotation is reset every frame because the snap branch below may have rotated the
			// component on the previous frame.
			transform.rotation = dragStartRotation;

			// The hint comes from SnapManager, which OnBeginDrag activated for this component.
			dragCurrentSnapHint = SnapManager.activeSnapHint;

			#region Handle Drag
			if ( dragCurrentSnapHint != null ) {
				Vector3 newPosition;
				Quaternion newRotation;
				// Line hints slide the position along the line under the pointer; any other hint
				// supplies a fixed pose from its transform.
				if ( dragCurrentSnapHint is SnapLineHint ) {
					var snapLineHint = dragCurrentSnapHint as SnapLineHint;
					newPosition = snapLineHint.GetSnapPositionOnLine( dragCamera, eventData.position );
					newRotation = snapLineHint.globalRotation;
				}
				else {
					newPosition = dragCurrentSnapHint.transform.position;
					newRotation = dragCurrentSnapHint.transform.rotation;
				}

				if ( dragCurrentSnapHint.preview.previewComponent == null ) {
					// when bounds were (re-)computed but preview isn't in place, yet
					transform.SetPositionAndRotation( newPosition, newRotation );
				}
				else {
					// With a preview present, only the preview takes the snapped pose and the
					// component stays at the raw drag target.
					dragCurrentSnapHint.preview.previewComponent.transform.SetPositionAndRotation( newPosition, newRotation );
				}
			}
			#endregion
		}

		public void OnEndDrag( PointerEventData eventData ) {
			// Also clears a draggedComponent left pointing at this instance by a drag that did not
			// begin here.
			if ( isRoot || !isBeingDragged ) {
				GlobalEventHandler.Instance.OnEndDrag( eventData );
				if ( draggedComponent == this ) draggedComponent = null;
				return;
			}
			// The drop counts as successful only if a snap hint was active at the last OnDrag.
			var successful = dragCurrentSnapHint != null;
			if ( successful ) {
				if ( dragCurrentSnapHint is SnapLineHint ) {
					var snapLineHint = ( dragCurrentSnapHint as SnapLineHint );
					// The position on the line is converted into the local space of the line's
					// parent component before snapping.
					var snapPosition = snapLineHint.parentComponent.transform.InverseTransformPoint( snapLineHint.GetSnapPositionOnLine( dragCamera, eventData.position ) );
					snapLineHint.SnapAtPosition( true, snapPosition );
				}
				else {
					dragCurrentSnapHint.Snap(true);
				}
			}
			else {
				transform.SetPositionAndRotation( dragStartPosition, dragStartRotation );
			}

			// Listeners are told the result before interaction and hover are switched back on.
			MainController.currentAppMain.OnComponentViewDragEnd( this, successful );

			EnableOver( true );
			EnableInteractionRecursive( true );

			if ( draggedComponent == this ) draggedComponent = null;
		}

		/// <summary>
		/// Makes the next OnDrag rebuild the drag plane from the current camera orientation.
		/// </summary>
		public void SetDragPlaneDirty() {
			dragPlaneDirty = true;
		}

		private void UpdateDragPlane( PointerEventData eventData ) {
			if ( dragCamera != null ) {
				// The plane keeps its dirty flag until a camera is known.
				dragPlane = new Plane( dragCamera.transform.forward, dragStartPosition );
				dragPlaneDirty = false;
			}
		}

		public void Selected() {
			SetHighlighting( true );
		}

		public void Deselected() {
			SetHighlighting( false );
		}

		public void SelectImminent() {
			SetHighlighting( true );
		}

		public void SelectFailed() {
			// Highlighting falls back to whatever the selection manager reports as the actual
			// state.
			SetHighlighting( SelectionManager.IsSelected( this.GetComponent<Selectable>() ) );
		}

		public void DeselectImminent() {
			SetHighlighting( false );
		}

		public void DeselectFailed() {
			SetHighlighting( true );
		}

		public void SetHighlighting( bool on ) {
			// Each highlight method here does nothing when the GameObject has no Highlighter.
			var highlighter = GetComponent<Highlighter>();
			if ( highlighter != null ) {
				if ( on ) {
					highlighter.Activate();
				}
				else {
					highlighter.Deactivate();
				}
			}
		}

		public void UpdateHighlighter() {
			var highlighter = GetComponent<Highlighter>();
			if ( highlighter != null ) {
				highlighter.UpdateHighlighter();
			}
		}

		public void UpdateSubHighlighter() {
			var highlighter = GetComponent<Highlighter>();
			if ( highlighter != null ) {
				highlighter.UpdateSubHighlighter();
			}
		}

		public bool GetHighlighting() {
			var highlighter = GetComponent<Highlighter>();
			if ( highlighter != null ) {
				return highlighter.isActivated;
			}
			else {
				return false;
			}
		}

		public void EnableDrag( bool enable = true ) {
		}

		public void EnableOver( bool enable = true ) {
		}

		#region Docking
		/// <summary>
		/// Dock the component to a parent component at a position in local space relative to the parent component.
		/// </summary>
		/// <param name="parentComponent">parent to dock the component to</param>
		/// <param name="dockPosition">position in parent component's local space</param>
		/// <param name="dockEulerAngles">rotation in parent component's local space as euler angles</param>
		public void Dock( ComponentView parentComponent, Vector3 dockPosition, Vector3 dockEulerAngles ) {
			// Undocking first keeps the component in at most one parent's children list.
			Undock();

			this.parentComponent = parentComponent;

			// worldPositionStays is false, so dockPosition and dockEulerAngles are read in the
			// parent's local space.
			transform.SetParent( parentComponent.transform, false );
			transform.localPosition = dockPosition;
			transform.localEulerAngles = dockEulerAngles;

			parentComponent.children.Add( this );

			// The docked component takes over the parent's interaction and visibility, and the
			// parent's highlighter is refreshed for the changed hierarchy.
			EnableInteractionRecursive( parentComponent.interactive );
			visible = parentComponent.visible;
			parentComponent.UpdateHighlighter();
		}

		public void Undock() {
			if ( parentComponent != null ) {
				parentComponent.children.Remove( this );
				parentComponent = null;
			}
			// The transform is detached even with no parent component, which also removes it from
			// any ObjectView parent.
			transform.SetParent( null, false );
		}

		#region Mesh Manipulation
		/// <summary>
		/// Prepare the configurator-provided data for the view object.
		/// </summary>
		public void BeginConstruction() {
			// Previous geometry children are torn down before the new context starts collecting
			// material keys.
			Clear();

			context = new ComponentCreationContext();

			// Reset so _combinedBounds accumulates only meshes added in this pass.
			_localBounds = null;
			_combinedBounds = null;
		}

		/// <summary>
		/// Finish the configurator-provided data pass. This method will finalize some operations
		/// that might reduce the number of shaders and compile the rest to render.
		/// </summary>
		public void EndConstruction() {
			// Renderers are grouped by MaterialGroup id, which is the index of their key in
			// context.materialKeys. Example: keys A and B with meshes tagged 0, 1, 0 give group 0
			// two renderers and group 1 one, so each material is looked up once per group.
			if ( context.materialKeys.Count > 0 ) {
				List<Renderer>[] rendererGroups = new List<Renderer>[context.materialKeys.Count];
				for ( int i = 0; i < context.materialKeys.Count; i++ ) rendererGroups[i] = new List<Renderer>();
				// The old children that Clear moved to the Default layer are left out by the layer
				// test in GetOwnRenderers, even though their Destroy has not run yet.
				foreach ( var r in GetOwnRenderers( true ).ToArray() ) {
					MaterialGroup mg = r.GetComponent<MaterialGroup>();
					if ( mg ) rendererGroups[mg.materialGroupId].Add( r );
				}

				for ( int i = 0; i < context.materialKeys.Count; i++ ) {
					if ( rendererGroups[i].Count > 0 ) {
						MaterialDispatcher material = MaterialDatabase.GetMaterial( context.materialKeys[i] );
						if ( rendererGroups[i].Count > 1 ) {
							foreach ( var r in rendererGroups[i] ) {
								material.Assign( r, 0 );
							}
						}
						else {
							material.Assign( rendererGroups[i][0], 0 );
						}
					}
				}
			}

			if ( boxCollider == null ) {
				var colliderGo = new GameObject( "boxCollider" );
				colliderGo.layer = Layer.FurnitureSecondary;
				colliderGo.transform.SetParent( transform, false );
				boxCollider = colliderGo.AddComponent<BoxCollider>();
			}
			// If no mesh was added this pass, the box collider keeps its previous size and enabled
			// state.
			if ( _combinedBounds.HasValue ) {
				boxCollider.size = _combinedBounds.Value.size;
				boxCollider.center = _combinedBounds.Value.center;
				boxCollider.enabled = _interactable;
			}

			// In isolation mode the mesh colliders are switched on whatever the interactive flag
			// says.
			if ( Context.active != null && Context.active.isolationMode ) {
				EnableInteractionOnColliders( true );
			}

			// From here until the next BeginConstruction, context is null and AddMesh cannot
			// register material keys.
			context.Clear();
			context = null;

			// The new meshes change the local bounds, so the next read recomputes them and fires
			// boundsUpdate.
			LocalBoundsChanged();

			var highlighter = GetComponent<Highlighter>();
			if ( highlighter != null ) {
				highlighter.UpdateHighlighter();
			}
		}

		/// <summary>
		/// Add a piece of geometry to the view object.
		/// </summary>
		/// <param name="materialId">material key</param>
		/// <param name="vertices">vertices</param>
		/// <param name="uvMod">optional uv modification</param>
		/// <param name="indices">optional indices of the vertices</param>
		/// <param name="uvs">optional uv coordinates</param>
		/// <param name="normals">optional normals</param>
		/// <param name="normalizeUvs">whether to normalize the uvs</param>
		public void AddMesh( string materialId, Vector3[] vertices, Matrix3x3? uvMod, int[] indices = null, Vector2[] uvs = null, Vector3[] normals = null, bool normalizeUvs = true ) {
			// Create a new subGameObject representing the mesh
			GameObject meshGo = new GameObject();
			// Parenting without keeping world position gives the mesh object an identity local
			// transform, so vertices and mesh bounds are already in component space.
			meshGo.transform.SetParent( transform, false );
			meshGo.layer = Layer.Furniture;

			// Create and setup mesh
			Mesh mesh = new Mesh();

			// Missing or empty indices mean the vertices are used in order, three per triangle.
			bool createIndices = indices == null || indices.Length == 0;
			// Without uvs, a planar projection drops the axis with the smallest extent. Example:
			// extents x 2, y 1, z 0.01 give reciprocals 0.5, 1, 100, so z is dropped and uvs come
			// from x and y.
			if ( uvs == null ) {
				var bmin = new Vector3( float.MaxValue, float.MaxValue, float.MaxValue );
				var bmax = new Vector3( float.MinValue, float.MinValue, float.MinValue );
				for ( int j = 0; j < vertices.Length; j++ ) {
					bmin.x = Mathf.Min( bmin.x, vertices[j].x );
					bmin.y = Mathf.Min( bmin.y, vertices[j].y );
					bmin.z = Mathf.Min( bmin.z, vertices[j].z );
					bmax.x = Mathf.Max( bmax.x, vertices[j].x );
					bmax.y = Mathf.Max( bmax.y, vertices[j].y );
					bmax.z = Mathf.Max( bmax.z, vertices[j].z );
				}
				// bmax now holds reciprocal extents, used both to choose the projection and to
				// scale into the 0 to 1 range.
				bmax.x = 1.0f / ( bmax.x - bmin.x );
				bmax.y = 1.0f / ( bmax.y - bmin.y );
				bmax.z = 1.0f / ( bmax.z - bmin.z );
				uvs = new Vector2[vertices.Length];
				if ( bmax.x > bmax.y && bmax.x > bmax.z ) {
					for ( int j = 0; j < vertices.Length; j++ ) {
						if ( normalizeUvs ) {
							uvs[j] = new Vector2( ( vertices[j].y - bmin.y ) * bmax.y, ( vertices[j].z - bmin.z ) * bmax.z );
						}
						else {
							uvs[j] = new Vector2( vertices[j].y, vertices[j].z );
						}
					}
				}
				else if ( bmax.y > bmax.z ) {
					for ( int j = 0; j < vertices.Length; j++ ) {
						if ( normalizeUvs ) {
							uvs[j] = new Vector2( ( vertices[j].x - bmin.x ) * bmax.x, ( vertices[j].z - bmin.z ) * bmax.z );
						}
						else {
							uvs[j] = new Vector2( vertices[j].x, vertices[j].z );
						}
					}
				}
				else {
					for ( int j = 0; j < vertices.Length; j++ ) {
						if ( normalizeUvs ) {
							uvs[j] = new Vector2( ( vertices[j].x - bmin.x ) * bmax.x, ( vertices[j].y - bmin.y ) * bmax.y );
						}
						else {
							// The implicit Vector3 to Vector2 conversion keeps x and y and drops
							// z.
							uvs[j] = vertices[j];
						}
					}
				}
			}
			#region Special Indices and Normals
			else if ( !createIndices && uvs.Length != vertices.Length && uvs.Length == indices.Length ) {
				if ( normals == null || normals.Length < 1 ) {
					mesh.vertices = vertices;
					mesh.SetIndices( indices, MeshTopology.Triangles, 0 );
					mesh.RecalculateNormals();
					normals = mesh.normals;
				}
				var v = new Vector3[indices.Length];
				var n = new Vector3[indices.Length];
				for ( int j = 0; j < indices.Length; j++ ) {
					v[j] = vertices[indices[j]];
					n[j] = normals[indices[j]];
				}
				vertices = v;
				normals = n;
				// No indexing needed now as uvs and normals are assigned per vertex (uvs length == indices length)
				createIndices = true;
			}
			#endregion Special Indices and Normals

			mesh.vertices = vertices;
			// The uv array is changed in place, including an array passed in by the caller.
			if ( uvMod != null ) {
				TransformUvs( uvs, uvMod.Value );
			}
			mesh.uv = uvs;
			if ( normals != null && normals.Length > 0 ) mesh.normals = normals;

			if ( createIndices ) {
				// After de-indexing, the caller's indices array has exactly vertices.Length
				// entries and is overwritten in place with 0 to n-1.
				if ( indices == null || indices.Length < vertices.Length ) {
					indices = new int[vertices.Length];
				}
				for ( int j = 0; j < vertices.Length; j++ ) {
					indices[j] = j;
				}
			}

			mesh.SetIndices( indices, MeshTopology.Triangles, 0 );
			// Normals are computed only when none were supplied or derived above.
			if ( normals == null || normals.Length <= 0 ) mesh.RecalculateNormals();
			// uvs is non-null by this point in every path, so tangents are always solved.
			if ( uvs != null ) TangentSolver.Solve( ref mesh );
			mesh.RecalculateBounds();

			// The first mesh of a pass starts the union; later meshes extend it.
			if ( !_combinedBounds.HasValue ) _combinedBounds = mesh.bounds;
			else {
				var combined = _combinedBounds.Value;
				combined.Encapsulate( mesh.bounds );
				_combinedBounds = combined;
			}

			MeshFilter meshFilter = meshGo.AddComponent<MeshFilter>();
			meshFilter.sharedMesh = mesh;

			var meshRenderer = meshGo.AddComponent<MeshRenderer>();
			// New renderers follow the current visible flag rather than defaulting to on.
			meshRenderer.enabled = _visible;

			meshFilterRenderers.Add( new MeshFilterRenderer { meshFilter = meshFilter, meshRenderer = meshRenderer } );

			var mg = meshGo.AddComponent<MaterialGroup>();
			// Meshes sharing a material key get the same group index, so EndConstruction assigns
			// them one material.
			mg.materialGroupId = context.RegisterMaterialKey( materialId );
		}

		static void TransformUvs( Vector2[] uvs, Matrix3x3 matrix ) {
			for ( int i = 0; i < uvs.Length; i++ ) {
				uvs[i] = ExtensionMethods.MultiplyPoint( matrix, uvs[i] );
			}
		}

		void AddMeshCollider( GameObject go, Mesh mesh ) {
			MeshCollider meshCollider = go.AddComponent<MeshCollider>();
			meshCollider.sharedMesh = mesh;
			// Colliders start in the current interactive state and are tracked so later toggles
			// reach them.
			meshCollider.enabled = _interactable;
			colliders.Add( meshCollider );
		}

		void Clear() {
			// Children on any of these layers are kept; all others are treated as geometry from
			// the previous pass.
			LayerMask skipMask = Layer.FurnitureHierarchyMask | Layer.FurnitureSecondaryMask | Layer.GizmoMask;
			// Destroy is deferred, so childCount and child indices do not shift while this loop
			// runs.
			for ( int i = 0; i < transform.childCount; ++i ) {
				var child = transform.GetChild( i );
				if ( ( Layer.GetMask( child.gameObject.layer ) & skipMask ) == 0 ) {
					// Deactivated and moved to the Default layer at once because Destroy is deferred to
					// the end of the frame, so bounds and renderer queries this frame ignore it.
					child.gameObject.SetActive( false );
					child.gameObject.layer = Layer.Default;
					DestroyMeshesDeep( child, skipMask );
					Destroy( child.gameObject );
				}
			}
			// The mesh colliders go with their destroyed GameObjects; the flag makes the next
			// interaction toggle rebuild them.
			if ( colliders != null ) colliders.Clear();
			meshCollidersInvalid = true;
			if ( meshFilterRenderers != null ) meshFilterRenderers.Clear();
			Destroy( combinedMesh );
			combinedMesh = null;
		}

		static void DestroyMeshesDeep( Transform child, LayerMask clearMask ) {
			// Walks the subtree iteratively and does not descend below a node on a masked layer.
			// Meshes are destroyed explicitly because destroying a GameObject does not free Mesh
			// objects.
			Stack<Transform> childStack = new Stack<Transform>();
			childStack.Push( child );
			Mesh mesh;
			while ( childStack.Count > 0 ) {
				Transform current = childStack.Pop();
				if ( ( Layer.GetMask( current.gameObject.layer ) & clearMask ) == 0 ) {
					var mf = current.GetComponent<MeshFilter>();
					if ( mf != null ) {
						mesh = mf.sharedMesh;
						if ( mesh == null ) mesh = mf.mesh;
						if ( mesh != null ) {
							mf.mesh = null;
							mf.sharedMesh = null;
							Destroy( mesh );
						}
					}
					for ( int i = 0; i < current.childCount; i++ ) {
						childStack.Push( current.GetChild( i ) );
					}
				}
			}
		}

		List<Renderer> GetOwnRenderers( bool onlyMaterialGroups = true ) {
			// Only direct children are examined, where AddMesh places its mesh objects; renderers
			// deeper in the hierarchy are not returned.
			var rRenderers = new List<Renderer>();
			for ( int i = 0; i < transform.childCount; ++i ) {
				Transform child = transform.GetChild( i );
				Renderer r = child.GetComponent<Renderer>();
				if ( r != null && ( Layer.GetMask( child.gameObject.layer ) & Layer.CombinedFurnitureMask ) != 0 ) {
					if ( !onlyMaterialGroups || child.GetComponent<MaterialGroup>() != null ) {
						rRenderers.Add( r );
					}
				}
			}
			return rRenderers;
		}

		public Mesh GetCombinedMesh() {
			// The result is cached until Clear and is null when no child has a mesh.
			if ( combinedMesh == null ) {
				var ownRenderers = GetOwnRenderers( false ).ToArray();
				var meshCombines = new List<CombineInstance>();
				MeshFilter mf;
				var wtl = transform.worldToLocalMatrix;
				for ( int i = 0; i < ownRenderers.Length; ++i ) {
					var r = ownRenderers[i];
					mf = r.GetComponent<MeshFilter>();
					var mesh = mf.sharedMesh;
					if ( mesh == null ) continue;
					var combine = new CombineInstance();
					combine.mesh = mesh;
					// worldToLocal times each child's localToWorld expresses every mesh in this
					// component's local space.
					combine.transform = wtl * r.transform.localToWorldMatrix;
					meshCombines.Add( combine );
				}
				if ( meshCombines.Count > 0 ) {
					combinedMesh = new Mesh();
					combinedMesh.CombineMeshes( meshCombines.ToArray(), true, true );
					combinedMesh.RecalculateBounds();
					// Passing false keeps the mesh data readable on the CPU after upload.
					combinedMesh.UploadMeshData( false );
				}
			}
			return combinedMesh;
		}

		public void UnInit( bool recursive = false ) {
			Undock();

			if ( recursive ) {
				// Children undock themselves from this list during UnInit, so a copy is iterated.
				foreach ( var c in children.ToArray() ) {
					if ( c != null ) { // when stuff goes wrong there might be broken references
						c.UnInit( recursive );
					}
				}
			}

			// use destroy if possible (not called during OnDestroy)
			if ( this != null ) {
				EnableInteraction( false );
				if ( colliders != null ) colliders.Clear();
				meshCollidersInvalid = true;
				if ( meshFilterRenderers != null ) meshFilterRenderers.Clear();

				transform.SetParent( null, false );

			// destroyed fires only in this branch, so listeners are not notified once the object
			// is already gone.
			if ( destroyed != null ) destroyed( this );
			}
		}
		#endregion Mesh Manipulation
		#endregion Docking

		#region behaviour methods
		void OnDestroy() {
			// Runs on every Unity destruction of this object, whether or not UnInit was called
			// first.
			ConfiguratorInterface.OnComponentDestroyedCallback( this );
		}
		#endregion behaviour methods
	}
}
