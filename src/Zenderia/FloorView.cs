/*
 * Renders one floor polygon as a mesh with a material, a collider for picking and a selection
 * outline that is rebuilt as the camera zooms. InitMesh must run first, since it creates rMesh and
 * meshCollider, which every later step uses. UpdateView re-resolves the material and asks
 * PlannerInterface for the floor mesh. UpdateMesh takes the 2D points and indices, centres the
 * object on their bounding box, builds UVs, uploads the mesh and passes the result to the outline
 * and the ceiling. Selection callbacks switch showOutline, which creates the outline object on
 * first use; Update then keeps it in step with the zoom.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Zenderia.Planner;

namespace Zenderia {

public class FloorView : PlanElementView, ISelectable, IObjectIconsUser, IOpenConstructionCatalog, IPointerClickHandler {
    public FloorViewModel viewModel { get; private set; }
    private const float OUTLINE_THICKNESS = 0.0025f;
    private const float OUTLINE_UPDATE_THRESHOLD = 0.01f;
    public ZenderiaMesh rMesh { get; private set; }
    private Vector4[] tangents;
    private MeshCollider meshCollider;
    private GameObject outlineGameObject;
    private ZenderiaMesh outlineMesh;
    private float zoomFactor;
    public int materialDispatcherIndex;
    public CeilingView ceiling;
    private bool _showOutline;
    /// <summary>
    /// Turning the outline on creates its object on first use and rebuilds it at once. The backing
    /// field starts false, so the first real change is always to true, and outlineGameObject exists
    /// before any SetActive(false).
    /// </summary>
    private bool showOutline {
    get {
        return _showOutline;
    }
    set {
        if (_showOutline != value) {
            _showOutline = value;
            if (value) {
                if (outlineGameObject==null) {
                    InitOutline();
                }
                UpdateOutline();
            }
            outlineGameObject.SetActive(value);
        }
    }
    }

    public void SetViewModel(FloorViewModel viewModel) {
        SetViewModelInterface(viewModel);
        this.viewModel = viewModel;
    }

    public override bool visible {
        get {
            return _visible;
        }
        set {
            if (_visible!=value) {
                _visible = value;
                MeshRenderer meshRenderer = gameObject.GetComponent<MeshRenderer>();
                if (meshRenderer != null) {
                    meshRenderer.enabled = value;
                }
            }
        }
    }

    public override bool interactive {
        set {
            base.interactive = value;
            // Gestures are enabled only when the element is interactive and the plan is editable.
            bool enabled = value && planView.editable;
            if (enabled) {
                InitSelection();
            }
            SetGesturesEnabled(enabled);
        }
    }

    protected virtual string objectName {
        get {
            return "Floor";
        }
    }

    public virtual MaterialDatabase.MaterialCategory materialCategory {
        get { return MaterialDatabase.MaterialCategory.Floor; }
    }

    void Update() {
        if (_showOutline) {
            UpdateOutline();
        }
    }

    public void InitMesh() {
        gameObject.tag = Tag.StaticStructure;
        MeshUtils.MoveToLayerRecursively(gameObject.transform, Layer.Floor);

        if (gameObject.GetComponent<MeshFilter>()==null) {
            gameObject.AddComponent<MeshFilter>();
        }
        MeshRenderer meshRenderer = gameObject.GetComponent<MeshRenderer>();
        if (meshRenderer == null) {
            meshRenderer = gameObject.AddComponent<MeshRenderer>();
        }
        meshRenderer.enabled = visible;
        // Lightmap slot 0 is used together with the per-floor scale and offset from the view
        // model.
        meshRenderer.lightmapIndex = 0;
        meshRenderer.lightmapScaleOffset = viewModel.lightmapScaleOffset;

		rMesh = gameObject.AddComponent<ZenderiaMesh>();
        MaterialIdentifier identifier = MaterialIdentifier.GetMaterialIdentifier(viewModel.materialSourceType, viewModel.materialCatalogItemId, viewModel.materialCombinedId);
        int materialColorIndex = MaterialDatabase.GetMaterialIndex(identifier);
        // The index points into rMesh.materialDispatchers, which UpdateMaterial reads when the
        // mesh is uploaded.
        materialDispatcherIndex = rMesh.GetMaterialDispatcher(materialCategory, identifier, materialColorIndex);

        rMesh.mesh.subMeshCount = 1;

        meshCollider = gameObject.AddComponent<MeshCollider>();
        // The collider follows the same rule as the interactive setter, but the Selectable below
        // is added whenever the view is interactive.
        meshCollider.enabled = interactive && planView.editable;
        if (interactive) {
            InitSelection();
        }
    }

    /// <summary>
    /// Selectable and GlobalDragForwarder are added only while the inherited selectable is null, so
    /// repeated calls from the interactive setter do not stack components.
    /// </summary>
    private void InitSelection() {
        if (selectable==null) {
            var selectable = gameObject.AddComponent<Selectable>();
            selectable.target = this;
            gameObject.AddComponent<GlobalDragForwarder>();
        }
    }

    private void InitOutline() {
        outlineGameObject = new GameObject();
        outlineGameObject.transform.SetParent(transform, false);
        // The small upward offset lifts the outline just above the floor surface. It sits on the
        // gizmo layer with the FloorOutline material.
        outlineGameObject.transform.localPosition = new Vector3(0, 0.005f, 0);
        outlineGameObject.layer = Layer.Gizmo;
        outlineMesh = outlineGameObject.AddComponent<ZenderiaMesh>();
        MeshRenderer meshRenderer = outlineGameObject.GetComponent<MeshRenderer>();
        outlineGameObject.GetComponent<Renderer>().material = Resources.Load<Material>("Materials/FloorOutline");
        meshRenderer.enabled = visible;
    }

    private void SetGesturesEnabled(bool enabled) {
        if (meshCollider != null) {
            meshCollider.enabled = enabled;
        }
    }

    public void CreateCeilingView() {
        // The ceiling container is parented to the floor's parent rather than to the floor.
        // UpdateMesh moves the floor's localPosition, so it passes that position to the ceiling
        // explicitly.
        var ceilingContainer = new GameObject();
        ceilingContainer.transform.SetParent(transform.parent, false);
        ceiling = ceilingContainer.AddComponent<CeilingView>();
        ceiling.SetViewModel(viewModel);
        ceiling.Init(planView);
    }

    protected override void UpdateView() {
        MaterialIdentifier identifier = MaterialIdentifier.GetMaterialIdentifier(viewModel.materialSourceType, viewModel.materialCatalogItemId, viewModel.materialCombinedId);
        int materialColorIndex = MaterialDatabase.GetMaterialIndex(identifier);
        materialDispatcherIndex = rMesh.GetMaterialDispatcher(materialCategory, identifier, materialColorIndex);

        // The material index is refreshed before the floor mesh is requested, so UpdateMaterial
        // inside UpdateMesh sees the current material.
        PlannerInterface.requestFloorMesh2d(viewModel.nativeReference);
        base.UpdateView();
    }

    private void UpdateMaterial() {
        // A dispatcher entry is either a MaterialDispatcher, assigned to submesh 0, or a plain
        // Material set directly on the renderer.
        object materialDispatcher = rMesh.materialDispatchers[materialDispatcherIndex];
        if (materialDispatcher is MaterialDispatcher) {
            (materialDispatcher as MaterialDispatcher).Assign(rMesh.GetComponent<Renderer>(), 0);
        } else {
            rMesh.GetComponent<Renderer>().material = materialDispatcher as Material;
        }
        rMesh.UpdateMesh();
    }

    void UpdateOutline() {
        float curZoom = MainCamera.Instance.camera.orthographicSize;
        // The outline is rebuilt when the mesh changed or the zoom drifted more than 1% from the
        // last build. With zoomFactor 10, a size of 10.05 gives |10/10.05-1|≈0.005 and no rebuild,
        // while 10.2 gives ≈0.0196 and a rebuild. The initial zoomFactor of 0 yields 1 and forces
        // a build.
        if (outlineDirty || Mathf.Abs(zoomFactor / curZoom - 1) > OUTLINE_UPDATE_THRESHOLD) {
            zoomFactor = curZoom;
            // The thickness scales with orthographicSize, so the outline keeps a steady width on
            // screen. A size of 20 gives 0.05 world units.
            float zoomedThickness = OUTLINE_THICKNESS * zoomFactor;

            /* getting all the vertices of the mesh */
            Vector3[] verts = rMesh.mesh.vertices;
            // The floor mesh's vertex array is treated as the polygon boundary in order. The
            // outline vertices hold the original points in 0..length-1 and their offset copies in
            // length..2*length-1.
            int length = verts.Length;

            /* creating arrays to store new mesh data */
            Vector3[] newVertices = new Vector3[length * 2];
            int[] newIndices = new int[length * 6];

            /* setting all the vertices of the polygon to the new mesh */
            for (int i = 0; i < length; i++) {
                newVertices[i] = verts[i];
            }

            /* calculating new vertices */
            int lastInd = length - 1;
            // For each vertex, the edges to the previous and next vertex are shifted perpendicular
            // in the XZ plane by the thickness. The intersection of the two shifted lines gives a
            // mitred corner. When the lines don't intersect, as with collinear edges, the vertex
            // shifted along the previous edge's normal is used instead.
            for (int i = 0; i < length; i++) {
                Vector3 v0 = verts[i];
                Vector3 vLast = verts[lastInd];
                Vector3 toVertex = vLast - v0;
                Vector3 shift = new Vector3(toVertex.z, 0f, -toVertex.x);
                shift.Normalize();
                shift.x *= zoomedThickness;
                shift.z *= zoomedThickness;
                Vector3 v0ShiftPositive = v0 + shift;
                Vector3 vLastShiftPositive = vLast + shift;

                int nextIndex = (i + 1) % length;
                Vector3 vNext = verts[nextIndex];
                Vector3 toVertexNext = vNext - v0;
                Vector3 shiftNext = new Vector3(-toVertexNext.z, 0f, toVertexNext.x);
                shiftNext.Normalize();
                shiftNext.x *= zoomedThickness;
                shiftNext.z *= zoomedThickness;
                Vector3 v0ShiftNegative = v0 + shiftNext;
                Vector3 vNextShiftNegative = vNext + shiftNext;

                Vector2 outShift;
                bool foundIntersection = LinearAlgebraUtils.LineLineIntersectionPoint(v0ShiftPositive.V3toV2(), vLastShiftPositive.V3toV2(), v0ShiftNegative.V3toV2(), vNextShiftNegative.V3toV2(), out outShift);
                newVertices[length + i] = foundIntersection ? outShift.V2toV3() : v0ShiftPositive;

                // lastInd starts at length-1, so vertex 0 pairs with the final vertex as its
                // predecessor.
                lastInd = i;
            }

            int a = 0;
            for (int i = 0; i < length; i++) {
                int d = i * 6;

                // g equals i+length+1 (the offset copy of the next vertex) except at the last i,
                // where it wraps to 0.
                int g = (a + (length + 1) + length * 2) % (length * 2);
                /* creating left-bottom triangle */
                if (i == 0) {
                    // Each i emits one quad between vertex i and i+1 as two triangles. For length
                    // 4: i=0 gives (0,4,5),(0,5,1), and i=3 closes the ring with (3,7,0),(7,4,0).
                    newIndices[d] = a;
                    newIndices[d + 1] = a + length;
                    newIndices[d + 2] = g;
                } else {
                    newIndices[d] = a;
                    newIndices[d + 1] = a + length;
                    newIndices[d + 2] = g;
                }
                if (i == length - 1) {
                    newIndices[d + 3] = a + length;
                    newIndices[d + 4] = a + 1;
                    newIndices[d + 5] = 0;
                } else {
                    newIndices[d + 3] = a;
                    newIndices[d + 4] = g;
                    newIndices[d + 5] = a + 1;
                }

                a += 1;
            }

            // Clearing on a size change keeps the old triangle indices from referencing vertices
            // that no longer exist while the new arrays are assigned.
            if (outlineMesh.mesh.vertexCount != newVertices.Length) {
                outlineMesh.mesh.Clear();
            }

            outlineMesh.mesh.vertices = newVertices;
            outlineMesh.mesh.triangles = newIndices;

            outlineDirty = false;
        }
    }

    /// <summary>
    /// Starts true and is set again on every mesh upload, so the next outline pass always rebuilds.
    /// UpdateOutline clears it after a rebuild.
    /// </summary>
    bool outlineDirty = true;
    public void UpdateMesh(Vector2[] points, int[] indices) {
        // Without points the whole floor object is hidden until a later call brings valid data.
        if (points == null) {
            Debug.LogError("points == null");
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);

        int vertexCount = points.Length;
        // The mesh-info arrays are reallocated only when the vertex count changes; otherwise every
        // element is overwritten below.
        if (rMesh.mi.vertex == null || rMesh.mi.vertex.Length != vertexCount) {
            rMesh.mi.vertex = new Vector3[vertexCount];
            rMesh.mi.normal = new Vector3[vertexCount];
            rMesh.mi.uv = new Vector2[vertexCount];
            rMesh.mi.uv2 = new Vector2[vertexCount];
            //One extra cell for the sign of the bitangent.
            tangents = new Vector4[vertexCount];
        }

        Vector2 shifting = viewModel.materialScale;
        // UVs come from the reciprocal of the material scale, so a scale of (2, 0.5) becomes (0.5,
        // 2), rotated by the negative material rotation.
        shifting = new Vector2(1.0f / shifting.x, 1.0f / shifting.y);
        var textureTransformMatrix = Matrix3x3.SRT(shifting, -viewModel.materialRotation, Vector2.zero);

        var minimum = new Vector2(float.MaxValue, float.MaxValue);
        var maximum = new Vector2(float.MinValue, float.MinValue);
        for (int i = 0; i < vertexCount; i++) {
            Vector2 point = points[i];

            // Every vertex gets an up normal and a +X tangent with w=1.
            rMesh.mi.normal[i].y = 1;
            tangents[i].x = 1;
            tangents[i].w = 1;

            rMesh.mi.uv[i] = textureTransformMatrix.MultiplyPoint(point);
            // uv2 first holds the raw point and is remapped in place after the bounding box is
            // known.
            rMesh.mi.uv2[i] = point;

            minimum = Vector2.Min(minimum, point);
            maximum = Vector2.Max(maximum, point);
        }
        // The object is moved to its bounding-box centre and vertices are stored relative to it.
        // Points (0,0) and (4,2) give the centre (2,1) and vertices (-2,-1) and (2,1).
        var objectCenter = (maximum + minimum) * 0.5f;

        transform.localPosition = objectCenter.V2toV3();

        for (int i = 0; i < vertexCount; i++) {
            Vector2 shiftedPoint = points[i] - objectCenter;
            rMesh.mi.vertex[i] = shiftedPoint.V2toV3();
        }

        var scale = new Vector2(0, 0);

        scale = maximum - minimum;

        // Each box side is clamped to at least 3 units, widened equally on both sides. A width of
        // 1 with min.x 0 becomes width 3 with min.x -1, giving scale.x 1/3.
        float minSize = 3;
        if(scale.x < minSize) {
            var shift = minSize - scale.x;
            minimum.x -= shift / 2;
            scale.x = minSize;
        }
        if(scale.y < minSize) {
            var shift = minSize - scale.y;
            minimum.y -= shift / 2;
            scale.y = minSize;
        }
        scale.x = (1 / (scale.x));
        scale.y = (1 / (scale.y));
        var reverseTextureTransform = Matrix3x3.SRT(scale, 0, -minimum);

        // Only uv2 is remapped here; uv.Length equals vertexCount, so this covers every vertex.
        for (int i = 0; i < rMesh.mi.uv.Length; i++) {
            rMesh.mi.uv2[i] = reverseTextureTransform.MultiplyPoint(rMesh.mi.uv2[i]);
        }

        // The floor always uses a single submesh holding all the given indices.
        rMesh.mi.triangleCount = new int[1];
        rMesh.mi.triangleCount[0] = indices.Length / 3;
        rMesh.mi.triangle = new int[1][];
        rMesh.mi.triangle[0] = indices;

        UpdateMaterial();

        if (rMesh.mesh.vertexCount != rMesh.mi.vertex.Length) {
            rMesh.mesh.Clear();
        }

        rMesh.mesh.vertices = rMesh.mi.vertex;
        rMesh.mesh.uv = rMesh.mi.uv;
        rMesh.mesh.uv2 = rMesh.mi.uv2;
        rMesh.mesh.normals = rMesh.mi.normal;
        rMesh.mesh.tangents = tangents;
        rMesh.mesh.subMeshCount = rMesh.mi.subMeshCount;
        for (int i = 0; i < rMesh.mi.subMeshCount; i++) {
            rMesh.mesh.SetTriangles(rMesh.mi.triangle[i], i);
        }
        rMesh.mesh.RecalculateBounds();

        // The collider is re-pointed after every upload so picking matches the new shape.
        meshCollider.sharedMesh = rMesh.mesh;

        // The outline is marked stale and rebuilt at once if it is showing. Otherwise it rebuilds
        // the next time it is shown.
        outlineDirty = true;
        if (_showOutline) {
            UpdateOutline();
        }

        if (ceiling != null) {
            // The ceiling receives the same mesh info plus the floor's new centre, since it
            // doesn't share the floor's transform.
            ceiling.UpdateMesh(rMesh.mi, transform.localPosition);
        }
    }

    public override void OnRemove() {
        base.OnRemove();
        // The ceiling lives outside the floor's hierarchy, so it must be removed and destroyed
        // explicitly.
        if (ceiling != null) {
            ceiling.OnRemove();
            Destroy(ceiling.gameObject);
        }
        Destroy(gameObject);
    }

    public void OnPointerClick(PointerEventData eventData) {
        // A single click requests selection and places the icon menu at the pointer; exactly two
        // clicks go to the floor double-click handler. Higher click counts do nothing.
        if (eventData.clickCount<2) {
            var currentMain = MainController.currentAppMain as PlanMain;
            if (currentMain!=null) {
                currentMain.OnRequestSelection(selectable);
                currentMain.UpdateObjectIconMenuPosition(eventData.position);
            }
        }
        // RoomMesh2dDoubleClick for floors
        else if (eventData.clickCount == 2) {
            PlanMain.Instance.OnFloorViewDoubleClick(eventData);
        }
    }

    public override void Selected() {
        showOutline = true;
    }

    public override void Deselected() {
        showOutline = false;
    }

    /// <summary>
    /// The outline appears as soon as selection is imminent, before it is confirmed.
    /// </summary>
    public override void SelectImminent() {
        showOutline = true;
    }

    public override void SelectFailed() {
        // A failed selection hides the outline only if the floor is not already selected through
        // another path.
        if (!SelectionManager.IsSelected(selectable)) {
            showOutline = false;
        }
    }

    public override void DeselectImminent() {
        showOutline = false;
    }

    public override void DeselectFailed() {
        // A failed deselection restores the outline hidden by DeselectImminent.
        showOutline = true;
    }

    public Vector2? objectIconsPosition { get { return null; } }

    public ObjectIconsMenu.ObjectIconFeature GetFeatures() {
        return ObjectIconsMenu.ObjectIconFeature.Replace | ObjectIconsMenu.ObjectIconFeature.Delete;
    }

    public override void RequestInspector() {
        viewModel.RequestInspector();
    }

    public void RequestOpenConstructionCatalog() {
    }
}


} // namespace Zenderia
