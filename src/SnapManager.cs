/*
 * Static state for one snapping session. ActivateSnapping records the item being placed and clears
 * old hints. Callers then create point or line hints through CreateSnapPointHint and
 * CreateSnapLineHint, then call PreviewConstructionDone. That call recomputes the bounds and, if
 * no hint was created, either shows a "does not fit" pop-up or aborts. Every hint is a child of
 * one ghostParent object. SnapHint pointer callbacks swap visibility between the dragged item and
 * the hovered hint's preview. DeactivateSnapping clears the hints, hides snap components and
 * clears the preview components.
 */
using UnityEngine;
using Zenderia;
using Zenderia.Configurator;

public class SnapManager : MonoBehaviour
{
	public const float min2dDistanceSqr = 5000f;
	/// <summary>
	/// Radius of a line hint's cylinder. It is also added at each end, so the cylinder reaches past
	/// both line endpoints.
	/// </summary>
	const float snapLineHintRadius = 0.075f;
	
	public static ISnapable activeSnapable { get; private set; }
	public static SnapHint activeSnapHint { get; private set; }
	/// <summary>
	/// Lives on ghostParent; UpdateBounds sets it to the combined bounds of all current hints.
	/// </summary>
	public static CompoundBoundsTarget bounds { get; private set; }
	/// <summary>
	/// Created on the first ActivateSnapping and then kept; only its children are destroyed between
	/// sessions.
	/// </summary>
	static GameObject ghostParent;
	
	public static UnityEngine.Events.UnityAction snappingActiveChanged;
	
	static bool _snappingActive;
	/// <summary>
	/// True if the base or candidate object is visible in a snapping state
	/// </summary>
	public static bool snappingActive 
	{
		get { return _snappingActive; }
		// The change event fires only when the value actually flips, so setting the same value
		// twice raises nothing.
		private set
		{
			if (_snappingActive != value)
			{
				_snappingActive = value;
				if (snappingActiveChanged != null)
					snappingActiveChanged();
			}
		}
	}

	/// <summary>
	/// In interactive mode the dragged item is hidden for the whole session, hovering does not swap
	/// visibility, and line hints use the preview mesh instead of a cylinder.
	/// </summary>
	static bool interactive;
	/// <summary>
	/// When set, finding no dock aborts the session instead of showing the pop-up.
	/// </summary>
	static bool intern;
	/// <summary>
	/// Set true on activation and cleared by each hint creation, so it stays true only if no hint
	/// was made.
	/// </summary>
	static bool noDockFoundBefore;
	static PopUp noDockFoundPopUp;
	const string noDockFoundMessage = "<b>Does not fit!</b>\n\nThe item cannot be added to this configuration.";

	/// <summary>
	/// Clears hints, the pop-up and the hover state, but leaves snappingActive and activeSnapable
	/// as they are.
	/// </summary>
	public static void Reset()
	{
		if (noDockFoundPopUp != null)
		{
			GameObject.Destroy(noDockFoundPopUp.gameObject);
			noDockFoundPopUp = null;
		}
		ClearGhosts();
		activeSnapHint = null;
		noDockFoundBefore = false;
	}

	/// <summary>
	/// Activates snapping for snapable.
	/// </summary>
	/// <param name="interactiveSnapping">If true, the snapable itself is hidden, is active when dragging</param>
	public static void ActivateSnapping(ISnapable snapable, bool showSnap = true, Transform dragged = null, bool interactiveSnapping = false, bool internSnapping = false)
	{
		activeSnapable = snapable;
		interactive = interactiveSnapping;
		intern = internSnapping;
		HideNoDockPopUp();
		if (interactiveSnapping)
		{
			// The item stays hidden until something else makes it visible again; pointer-out does
			// not restore it in interactive mode.
			snapable.visible = false; 
		}
		ClearGhosts();
		
		// ghostParent is created here, and UpdateBounds relies on it, so ActivateSnapping must run
		// before PreviewConstructionDone.
		if (ghostParent == null)
		{
			ghostParent = new GameObject();
			bounds = ghostParent.AddComponent<CompoundBoundsTarget>();
		}
		bounds.Reset();
		
		snappingActive = true;
		// Armed after the hints are cleared; any CreateSnapHint call before
		// PreviewConstructionDone disarms it.
		noDockFoundBefore = true;
	}

	/// <summary>
	/// Call after setting up the snappables.
	/// </summary>
	public static void PreviewConstructionDone()
	{
		UpdateBounds();
		if (noDockFoundBefore)
		{
			noDockFoundBefore = false;
			if(!intern)
			{
				ShowNoDockPopUp();
			}
			else
			{
				// AbortSnapping only requests deactivation, and only while snappingActive is true.
				AbortSnapping();
			}
		}
	}

	
	public static void CreateSnapPointHint(ComponentView parentComponent, DockPairToPoint dockPair, PreviewComponent previewComponent)
	{
		CreateSnapHint(parentComponent, previewComponent, dockPair.childDockId, dockPair.parentDockId, dockPair.position, dockPair.rotation);
	}

	public static void CreateSnapLineHint(ComponentView parentComponent, DockPairToLine dockPair, PreviewComponent previewComponent)
	{
		CreateSnapHint(parentComponent, previewComponent, dockPair.childDockId, dockPair.parentDockId, dockPair.position, dockPair.rotation, dockPair);
	}

	
	/// <summary>
	/// Builds one hint object under ghostParent: its mesh, material, layer, placement, dock data
	/// and collider.
	/// </summary>
	static void CreateSnapHint(ComponentView parentComponent, PreviewComponent previewComponent, int childDockId, int parentDockId, Vector3 position, Vector3 rotation, DockPairToLine? line = null)
	{	
		noDockFoundBefore = false;
		Mesh mesh;
		float height = 0.1f;
		// A line dock still gets a SnapLineHint component in interactive mode, but it is shaped
		// and placed like a point hint.
		bool lineHint = line != null && !interactive;
		if (lineHint)
		{
			// Endpoints 1 unit apart give a height of 1 + 0.075 × 2 = 1.15.
			height = (line.Value.lineTo - line.Value.lineFrom).magnitude + snapLineHintRadius * 2f;
			mesh = MeshGenerator.ConstructCylinder(snapLineHintRadius, snapLineHintRadius, height, 12, 30f, 0.0375f, false);
		}
		else
		{
		    mesh = previewComponent.previewComponent.GetCombinedMesh();
	    }
	    Material material = Resources.Load<Material>("Materials/DragGhostMaterial");
	    GameObject ghostTarget = new GameObject();
	    if (line != null)
	    {
			SnapLineHint snapLineHint = ghostTarget.AddComponent<SnapLineHint>();
			snapLineHint.lineFrom = line.Value.lineFrom;
			snapLineHint.lineTo = line.Value.lineTo;
	    	snapLineHint.positionFrom = line.Value.positionFrom;
	    	snapLineHint.positionTo = line.Value.positionTo;
			// The line hint's rotation combines the dock rotation with the parent component's
			// current world rotation.
			snapLineHint.globalRotation = Quaternion.Euler(rotation) * parentComponent.transform.rotation;
	    }
	    else
	    {
		    ghostTarget.AddComponent<SnapHint>();
	    }
	    // Uses the isolation layer while something is highlighted, so the hint belongs with the
	    // isolated objects.
	    ghostTarget.layer = Highlighter.somethingHighlighted ? Layer.FurnitureIsolation : Layer.Furniture;
	    ghostTarget.transform.parent = ghostParent.transform;
		if (lineHint)
		{
			// LookAt aims local forward at lineTo; the 90° turn about local X swings local up onto
			// that direction; the shift moves back along it by the radius.
			ghostTarget.transform.position = line.Value.lineFrom;
			ghostTarget.transform.LookAt(line.Value.lineTo);
			ghostTarget.transform.Rotate(new Vector3(90,0,0), Space.Self);
			ghostTarget.transform.Translate(new Vector3(0,-snapLineHintRadius,0), Space.Self);
		}
		else
		{
		    ghostTarget.transform.position = position;
		    ghostTarget.transform.eulerAngles = rotation;
		}
	    MeshFilter filter = ghostTarget.GetComponent<MeshFilter>();
	    filter.sharedMesh = mesh;
	    MeshRenderer renderer = ghostTarget.GetComponent<MeshRenderer>();
	    renderer.sharedMaterial = material;
		// Also finds a SnapLineHint, because it derives from SnapHint.
		SnapHint snapHint = ghostTarget.GetComponent<SnapHint>();
		snapHint.childDockId = childDockId;
		snapHint.parentDockId = parentDockId;
		snapHint.preview = previewComponent;
	    snapHint.parentComponent = parentComponent;
		if (lineHint)
		{
			// The capsule matches the cylinder's length but uses radius 0.1 against the cylinder's
			// 0.075, so it is easier to hit.
			CapsuleCollider collider = ghostTarget.AddComponent<CapsuleCollider>();
			collider.height = height;
			collider.radius = 0.1f;
		}
		else
		{
		    MeshCollider collider = ghostTarget.AddComponent<MeshCollider>();
		    collider.sharedMesh = mesh;
		}
		if (Highlighter.somethingHighlighted)
		{
			IsolateHighlighter isolator = ghostTarget.AddComponent<IsolateHighlighter>();
			isolator.Activate();
		}
	}

	/// <summary>
	/// Object destruction is deferred to the end of the frame, so removing children while iterating
	/// over them does not disturb the loop.
	/// </summary>
	static void ClearGhosts()
	{
		if (ghostParent != null)
		{
			foreach (Transform child in ghostParent.transform)
				GameObject.Destroy(child.gameObject);
		}
	}
	
	
	/// <summary>
	/// Call to stop snapping
	/// </summary>
	/// <param name="hideAllSnapComponents">If false, only previously collected snap components are hidden</param>
	public static void DeactivateSnapping(bool hideAllSnapComponents = true) 
	{
		ClearGhosts();
		// hide / reset all snapPoints
		if (hideAllSnapComponents)
		{
			// With true, every SnapComponent in the scene is hidden; with false, only the array
			// already held in snapComponents is hidden.
			snapComponents = FindObjectsOfType<SnapComponent>();
		}
		if (snapComponents != null)
		{
			for (int i = 0; i < snapComponents.Length; i++)
			{
				snapComponents[i].visible = false;
			}
			// Reset so that a later call with false does not hide the same components again.
			snapComponents = null;
		}
		activeSnapable = null;
		snappingActive = false;
		ConfiguratorInterface.ClearPreviewComponents();
	}

	static SnapComponent[] snapComponents = null;
	
	/// <summary>
	/// Stops snapping and returns true if it was active, otherwise returns false.
	/// </summary>
	public static bool AbortSnapping()
	{
		// The actual teardown goes through ConfiguratorInterface; this method does not touch local
		// state itself.
		if (snappingActive)
		{
			ConfiguratorInterface.RequestDeactivateDockHints();
			return true;
		}
		return false;
	}
	
	public static void UpdateBounds()
	{
		Bounds composedBounds = MeshUtils.CalculateBoundsLocal(ghostParent, -1, true);
		bounds.bounds = composedBounds;
	}

	
	/// <summary>
	/// Casting to UnityEngine.Object applies Unity's null check, so a preview whose object was
	/// destroyed is treated as null.
	/// </summary>
	public static void OnPointerOverSnapHint(SnapHint snapHint)
	{
		if(!interactive && activeSnapable != null)
			activeSnapable.visible = false;
		ISnapable preview = snapHint.GetPreview();
		if (!interactive && preview as UnityEngine.Object != null)
			preview.visible = true;
		activeSnapHint = snapHint;
	}
	
	/// <summary>
	/// When moving from hint A to hint B, if B's enter arrives first, A's exit leaves the dragged
	/// item hidden and keeps the preview visible when both hints share it.
	/// </summary>
	public static void OnPointerOutSnapHint(SnapHint snapHint)
	{
		if (activeSnapHint == snapHint)
		{
			activeSnapHint = null;
			if (!interactive && activeSnapable != null)
				activeSnapable.visible = true;
		}
		ISnapable preview = snapHint.GetPreview();
		if (preview as UnityEngine.Object != null && activeSnapHint != null)
		{
			ISnapable prevPreview = activeSnapHint.GetPreview();
			if (prevPreview != preview) // if not hovering another snaphint with same preview
				preview.visible = false;
		}
		else if (preview as UnityEngine.Object != null)
		{
			preview.visible = false;
		}
	}

	/// <summary>
	/// The pop-up is instantiated from its prefab only once; later calls just reactivate it.
	/// </summary>
	static void ShowNoDockPopUp()
	{
		if (noDockFoundPopUp == null)
		{
			GameObject noDockFoundPrefab = Resources.Load<GameObject>("Prefabs/MemoryWarning");
			GameObject noDockFoundObj = Object.Instantiate<GameObject>(noDockFoundPrefab);
			noDockFoundPopUp = noDockFoundObj.GetComponent<PopUp>();
			noDockFoundPopUp.SetMessage(noDockFoundMessage);
			// Passing false keeps the prefab's local layout rather than its world position.
			noDockFoundPopUp.transform.SetParent(MainController.guiCanvas.transform, false);	// keepLocal
		}
		noDockFoundPopUp.gameObject.SetActive(true);
	}

	static void HideNoDockPopUp()
	{
		if (noDockFoundPopUp != null)
			noDockFoundPopUp.gameObject.SetActive(false);
	}
}
