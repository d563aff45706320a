/*
 * Draws one wall in the 2D plan and handles pointer input on it. The view model supplies centre,
 * angle, height and thickness. UpdateView asks PlannerInterface for a wall mesh, and
 * UpdateWallMesh2d turns the given points into a local mesh. A wall with zero or negative
 * thickness is a meta wall, drawn as a line with a thin box collider instead of a filled mesh with
 * a mesh collider; the two forms are swapped when the thickness crosses that bound. Hover,
 * selection and drag events recolour the wall's own material copy and move its centre.
 */
using System;
using System.Collections.Generic;
using Zenderia.Planner;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Zenderia
{
    public class WallView2d : PlanElementView, ISelectable, IObjectIconsUser, IOpenConstructionCatalog, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// Idle and highlight colours, written to the wall's material copy by the hover and
        /// selection callbacks.
        /// </summary>
        private static readonly Color defaultColor = Color.black;
        private static readonly Color activeColor = new Color(0.7f, 0.7f, 0.7f);
        /// <summary>
        /// Caps the height used for the wall's vertical placement: a wall height of 6 places the
        /// mesh at y 4.
        /// </summary>
        private static readonly float MAX_WALL_HEIGHT = 4.0f;

        private Mesh mesh;
        private Material material;
        private Collider wallCollider;
        private MeshFilter mf;
        private MeshRenderer mr;
        /// <summary>
        /// Static, so the line material is loaded once and shared by every meta wall.
        /// </summary>
        private static Material lineMaterial;
        /// <summary>
        /// Reused across mesh updates as long as the point count stays the same.
        /// </summary>
        private Vector3[] vertices;
        private Vector3[] normals;
        protected Vector3 dragOffset;

        public WallViewModel viewModel { get; private set; }

        public void SetViewModel(WallViewModel viewModel)
        {
            base.SetViewModelInterface(viewModel);
            this.viewModel = viewModel;
        }

        public override void RequestInspector()
        {
            viewModel.RequestInspector();
        }

        public override bool visible {
            set {
                if (_visible != value)
                {
                    _visible = value;
                    if (mr != null)
                    {
                        mr.enabled = _visible;
                    }
                }
            }
        }

        public override bool editable
        {
            set
            {
                if ( _editable != value)
                {
                    _editable = value;
                    if (wallCollider != null)
                    {
                        // The collider takes hits only while both this wall and the plan view are
                        // editable.
                        wallCollider.enabled = _editable && planView.editable;
                    }
                }
            }
        }

        public bool meta
        {
            get {
                return viewModel.thickness <= 0.0f;
            }
        }

        private bool isPlanViewEditable
        {
            get
            {
                // Each step is null-guarded, so a missing plan view model or view reads as not
                // editable.
                return PlannerInterface.planViewModel != null
                    && PlannerInterface.planViewModel.viewObject != null
                    && PlannerInterface.planViewModel.viewObject.editable;
            }
        }

        public void InitMesh()
        {
            this.gameObject.layer = Layer.Plan;
            if (planView.wallTree != null)
            {
                // Moves the wall under the plan view's wall tree and resets its transform, when
                // that tree exists.
                this.gameObject.transform.parent = planView.wallTree;
                MeshUtils.ResetTransform(this.gameObject.transform);
            }

            mf = this.gameObject.AddComponent<MeshFilter>();
            mr = this.gameObject.AddComponent<MeshRenderer>();
            // Instantiate gives this wall its own material copy, so colour changes affect only
            // this wall.
            mr.material = material = UnityEngine.Object.Instantiate(Resources.Load<Material>("Materials/Planner/Wall"));


            Selectable selectable = this.gameObject.AddComponent<Selectable>();
            selectable.target = this;

            // With no points this always takes the mesh collider path, which also creates the mesh
            // that UpdateWallMesh2d writes into. A meta wall switches to a box collider on its
            // first mesh update.
            CreateCollider(null, planView.editable);
            editable = planView.editable;
        }

        protected override void UpdateView()
        {
            bool isValid = viewModel.isValid;
            // An invalid wall is hidden and not editable, and no mesh is requested for it.
            editable = isValid && isPlanViewEditable;
            if (mesh != null && isValid)
            {
                // Skipped until InitMesh has created the mesh.
                PlannerInterface.requestWallMesh2d(viewModel.nativeReference);
            }
            visible = isValid;
            base.UpdateView();
        }

        public void UpdateWallMesh2d(Vector2[] points, int[] indices)
        {
            if (points != null && points.Length > 0)
            {
                int arraySize = points.Length;

                // Clearing first is needed because Unity rejects a vertex array shorter than the
                // indices of triangles already set.
                if (normals == null || normals.Length != arraySize)
                {
                    mesh.Clear();
                    vertices = new Vector3[arraySize];
                    normals = new Vector3[arraySize];
                }

                float height = Mathf.Min(viewModel.height, MAX_WALL_HEIGHT);

                Vector2 center = viewModel.center;
                Vector3 position = MeshUtils.V2toV3(center);
                position.y = height;
                // The transform places the wall at its centre and capped height and turns it by
                // its angle. The matrix maps the plan points into that local frame.
                this.transform.localPosition = position;
                this.transform.localEulerAngles = new Vector3(0f, viewModel.angleDeg, 0f);
                Matrix3x3 transformMatrix = Matrix3x3.SRT(Vector2.one, viewModel.angleRad, -center);

                for (int i = 0; i < arraySize; i++)
                {
                    vertices[i] = MeshUtils.V2toV3(transformMatrix.MultiplyPoint(points[i]));
                    // Every normal points up, because the mesh lies flat in the plan.
                    normals[i] = Vector3.up;
                }

                mesh.vertices = vertices;
                mesh.normals = normals;
                mesh.SetTriangles(indices, 0);
                mesh.RecalculateBounds();
                // false keeps the mesh readable on the CPU, so it can be rewritten on the next
                // update and used as collider geometry.
                mesh.UploadMeshData(false);

                // The collider is rebuilt only when its type no longer fits: a mesh collider on a
                // meta wall, or a box collider on a thick wall.
                if (wallCollider == null)
                {
                    CreateCollider(vertices, editable);
                }
                else
                {
                    // The new collider takes pointer hits only when the wall is editable.
                    if (meta && wallCollider is MeshCollider)
                    {
                        CreateCollider(vertices, editable);
                    }
                    else if (!meta && wallCollider is BoxCollider)
                    {
                        CreateCollider(vertices, editable);
                    }
                }

                // A meta wall's box spans the wall length along local x and is 0.1 thick in the
                // other two axes; its line is then redrawn from the new vertices.
                if (meta)
                {
                    (wallCollider as BoxCollider).size = new Vector3(viewModel.wallLength, 0.1f, 0.1f);
                    UpdateMetaWallView(vertices);
                }
                else
                {
                    (wallCollider as MeshCollider).sharedMesh = mesh;
                }
            }
            else
                mesh.Clear();
        }

        private void CreateCollider(Vector3[] points = null, bool enabled = true)
        {
            // A box collider needs points to draw the line view, so without points even a meta
            // wall gets a mesh collider.
            if (meta && points != null)
            {
                CreateBoxCollider(points);
            }
            else
            {
                CreateMeshCollider();
            }
            wallCollider.enabled = enabled;
        }

        private void CreateBoxCollider(Vector3[] points)
        {
            DestroyWallCollider();
            wallCollider = this.gameObject.AddComponent<BoxCollider>();
            CreateMetaWallView(points);
        }

        private void CreateMeshCollider()
        {
            DestroyWallCollider();
            // The first mesh collider creates the mesh; a meta wall switching back shows it again
            // with the vertices just written, and the wall material is restored because a meta
            // wall had switched to the line material.
            if (mesh == null)
            {
                mesh = new Mesh();
                mesh.MarkDynamic();
            }
            else if (mf.sharedMesh != mesh)
            {
                // The meta wall's line mesh is shown no more.
                UnityEngine.Object.Destroy(mf.sharedMesh);
            }
            mf.mesh = mesh;

            mr.material = material;

            wallCollider = this.gameObject.AddComponent<MeshCollider>();
        }

        private void CreateMetaWallView(Vector3[] vertices)
        {
            if (lineMaterial == null)
            {
                lineMaterial = Resources.Load<Material>("Materials/LineMaterial");
            }
            // The line material replaces the wall material until CreateMeshCollider restores it.
            mr.material = lineMaterial;
            mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            mr.receiveShadows = false;

            UpdateMetaWallView(vertices);
        }

        private void DestroyWallCollider()
        {
            if (wallCollider != null)
            {
                UnityEngine.Object.Destroy(wallCollider);
            }
        }

        private void UpdateMetaWallView(Vector3[] vertices)
        {
            if (vertices.Length > 1)
            {
                // The previous line mesh is destroyed; the wall mesh is kept for a switch back.
                if (mf.sharedMesh != mesh) UnityEngine.Object.Destroy(mf.sharedMesh);
                // The line runs between the first two vertices of the wall mesh.
                mf.mesh = GenerateLine(vertices[0], vertices[1]);
            }
            else
            {
                Debug.LogError("can not draw meta wall: mesh vertices are empty.");
            }
        }

        public static Mesh GenerateLine(Vector3 from, Vector3 to)
        {
            Mesh mesh = new Mesh();

            const int numVertices = 4;
            var vertices = new List<Vector3>(numVertices);
            var uvs = new List<Vector2>(numVertices);
            var normals = new List<Vector3>(numVertices);
            var indices = new List<int>(numVertices);

            // Fills the lists with the stroke geometry, which is then uploaded as quads.
            LineGenerator.GenerateStrokeHelper(from, to, to, vertices, uvs, normals, indices);

            mesh.SetVertices(vertices);
            mesh.SetUVs(0, uvs);
            mesh.SetNormals(normals);
            mesh.SetIndices(indices.ToArray(), MeshTopology.Quads, 0);

            return mesh;
        }
        public override void OnRemove()
        {
            base.OnRemove();
            DestroyWallCollider();
            // The wall's material copy and its meshes go with it (a meta wall shows a line mesh).
            UnityEngine.Object.Destroy(material);
            if (mf.sharedMesh != mesh) UnityEngine.Object.Destroy(mf.sharedMesh);
            UnityEngine.Object.Destroy(mesh);
            UnityEngine.Object.Destroy(this.gameObject);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // A single click selects the wall and moves the object icon menu to the pointer. A
            // double click is passed on as a ground double click at the projected ground point,
            // but only if the projection succeeds.
            if (eventData.clickCount == 1)
            {
                PlanMain main = MainController.currentAppMain as PlanMain;
                if (main != null)
                {
                    main.OnRequestSelection(selectable);
                    main.UpdateObjectIconMenuPosition(eventData.position);
                }
            }
            else if (eventData.clickCount == 2)
            {
                Vector2 groundPosition;
                if (MainCamera.Instance.GetGroundPosition(eventData.position, out groundPosition))
                {
                    MainController.currentAppMain.OnDoubleClickGround(groundPosition);
                }
            }
        }
        public void OnPointerEnter(PointerEventData eventData)
		{
            // No highlight is shown while a drag is in progress.
            if (!eventData.dragging)
            {
                material.color = activeColor;
            }
		}
		public void OnPointerExit(PointerEventData eventData)
		{
            // The highlight stays while the wall is selected or about to be selected.
            if (!SelectionManager.IsSelectedOrImminent(selectable))
            {
                material.color = defaultColor;
            }
		}
        public void OnBeginDrag(PointerEventData eventData)
        {
            var position = eventData.pointerPressRaycast.module.eventCamera.ScreenToWorldPoint(eventData.position);

            // The offset keeps the grab point under the pointer. A pointer at (3,0,2) on a wall at
            // (2,0,2) gives (1,0,0); a later pointer at (5,0,2) then sets the centre from V3toV2
            // of (4,0,2).
            dragOffset = position - this.transform.position;

            MainController.currentAppMain.OnPlanElementDragStart();
            // Starting a drag also requests selection of the wall.
            SelectionManager.RequestSelection(selectable);
        }

        public void OnDrag(PointerEventData eventData)
        {
            var position = eventData.pointerPressRaycast.module.eventCamera.ScreenToWorldPoint(eventData.position);
            viewModel.center = MeshUtils.V3toV2(position - dragOffset);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            MainController.currentAppMain.OnPlanElementDragEnd();
        }

        public override void Selected()
        {
            // Selected, SelectImminent and DeselectFailed show the highlight colour; Deselected,
            // SelectFailed and DeselectImminent restore black.
            material.color = activeColor;
        }

        public override void Deselected()
        {
            material.color = defaultColor;
        }

        public override void SelectImminent()
        {
            material.color = activeColor;
        }

        public override void SelectFailed()
        {
            material.color = defaultColor;
        }

        public override void DeselectImminent()
        {
            material.color = defaultColor;
        }

        public override void DeselectFailed()
        {
            material.color = activeColor;
        }

        public Vector2? objectIconsPosition => null;

        public ObjectIconsMenu.ObjectIconFeature GetFeatures()
        {
            // The icon menu offers catalog, curtains and inspector for walls.
            return ObjectIconsMenu.ObjectIconFeature.Catalog
                | ObjectIconsMenu.ObjectIconFeature.Curtains
                | ObjectIconsMenu.ObjectIconFeature.Inspector;
        }

        public void RequestOpenConstructionCatalog()
        {
        }
    }
}
