/*
 * Draws one wall section in the 2D plan: a wall part scaled to the view model's dimensions, an
 * optional special prefab for door types, and two outline objects drawn with copies of a line
 * material. Callers instantiate through the factory, call Init to bind the view model and wall
 * height, then Load or InitSpecialized to pick the detail type; that order matters because
 * specialization reads viewModel. Each changed event reruns UpdateView, which rescales the wall
 * part, special view and outlines and marks the owning wall dirty. Outline meshes are generated
 * once into static fields shared by all instances, while materials are copied per instance and
 * destroyed in OnRemove.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenderia.Planner;

namespace Zenderia
{
    public class WallSectionView2d : MonoBehaviour
    {
        /// <summary>
        /// Chooses which branch of SetOutlineMesh runs; None matches neither branch and assigns no
        /// mesh.
        /// </summary>
        public enum OutlinePart
        {
            None,
            wallPart,
            openingPart
        }

        /// <summary>
        /// Tints for SetColor; the active one is slightly darker.
        /// </summary>
        static readonly Color defaultColor = new Color(0.78f, 0.78f, 0.78f);
        static readonly Color activeColor = new Color(0.7f, 0.7f, 0.7f);
        /// <summary>
        /// Four indices per quad: each quad runs from one corner's duplicated vertex pair to the
        /// next corner's pair, e.g. 0,2,3,1 spans the side from (0,0,0) to (-1,0,0).
        /// </summary>
        static readonly int[] quadIndices = new int[]
        {
            0, 2, 3, 1, 2, 4, 5, 3, 4, 6, 7, 5, 6, 0, 1, 7
        };
        /// <summary>
        /// Two extra quads come first: 8,10,11,9 spans the line at z = 0.5 and 12,14,15,13 the line
        /// at z = 0.4, both across x from -1 to 0.
        /// </summary>
        static readonly int[] quadIndicesStrokeThrough = new int[]
        {
            // strokethrough
            8, 10, 11, 9, 12, 14, 15, 13,
            // outer rect
            0, 2, 3, 1, 2, 4, 5, 3, 4, 6, 7, 5, 6, 0, 1, 7
        };

        IObjectViewModel viewModel;
        float wallHeight = 0;
        Rapi.DetailType detailType = Rapi.DetailType.Unknown;

        /// <summary>
        /// Lift above the wall height; UpdateSpecialized gives the special view the same lift by
        /// subtracting it before negating its position.
        /// </summary>
        const float OFFSET_Y = 0.001f;

        /// <summary>
        /// Generated on first use by SetOutlineMesh and shared by every instance's outline filter.
        /// </summary>
        static Mesh quad;
        static Mesh quadStrokeThrough;
        static Mesh arc;
        static Mesh doubleArc;
        /// <summary>
        /// Template only; each outline clones it so its scale parameters affect no other section.
        /// </summary>
        static Material globalLineMaterial;

        [SerializeField]
        private Transform wallPart;
        [SerializeField]
        private WallSectionView2dSpecialView specialView;

        /// <summary>
        /// Instance copy of the wall part's material taken in Init; SetColor tints it.
        /// </summary>
        Material material;

        /// <summary>
        /// Set for window types; switches UpdateSpecialized to a thickness-relative z scale.
        /// </summary>
        bool isWindow = false;

        Transform outlineQuadTransform = null;
        Transform outlineArcTransform = null;

        Material outlineQuadMaterial = null;
        Material outlineArcMaterial = null;

        /// <summary>
        /// Returns an unparented instance not yet bound to any view model; Init must follow.
        /// </summary>
        public static WallSectionView2d CreateWallSectionView2d(IObjectViewModel planObject, Transform parent, bool visible = true, bool interactive = true)
        {
            return Instantiate(Resources.Load<WallSectionView2d>("Prefabs/WallSectionView2d"));
        }


        /// <summary>
        /// Doors load a special prefab, windows only set isWindow, and outlines are built for every
        /// type. Must run after Init, since both UpdateSpecialized and UpdateOutlineQuad read
        /// viewModel.
        /// </summary>
        public void InitSpecialized(Rapi.DetailType detailType)
        {
            this.detailType = detailType;
            string prefabName = null;

            if (detailType == Rapi.DetailType.door)
                prefabName = "WallSectionView2dDoor";
            else if (detailType == Rapi.DetailType.door_double)
                prefabName = "WallSectionView2dDoubleDoor";
            else if (detailType == Rapi.DetailType.window || detailType == Rapi.DetailType.window_double)
                isWindow = true;

            // Only the two door types set a prefab name, so this block is skipped for every other
            // type.
            if (!string.IsNullOrEmpty(prefabName))
            {
                prefabName = string.Format("Prefabs/{0}", prefabName);
                specialView = Instantiate(Resources.Load<WallSectionView2dSpecialView>(prefabName));
                if (specialView != null)
                {
                    specialView.transform.SetParent(transform, false);
                    // Places the new view at once instead of waiting for the next changed event.
                    UpdateSpecialized(viewModel.dimensions);
                }
            }

			// Built after the special view so InitOutlineArc's update can place the arc; the
			// UpdateOutlineArc call made inside UpdateSpecialized returned early because the arc
			// transform was still null.
			this.InitOutlineQuad(detailType);
			this.InitOutlineArc(detailType);
        }

		/// <summary>
		/// Creates a child object drawing the rectangle outline with its own line-material copy and
		/// no shadows, then sizes it.
		/// </summary>
		void InitOutlineQuad(Rapi.DetailType detailType)
		{
            var outlineQuadGO = new GameObject();
            outlineQuadTransform = outlineQuadGO.transform;
            outlineQuadTransform.SetParent(transform, false);
            var meshFilter = outlineQuadGO.AddComponent<MeshFilter>();

            SetOutlineMesh(meshFilter, detailType, OutlinePart.wallPart);
            var meshRenderer = outlineQuadGO.AddComponent<MeshRenderer>();
            if (globalLineMaterial == null) { globalLineMaterial = Resources.Load<Material>("Materials/LineMaterial"); }
            outlineQuadMaterial = Instantiate(globalLineMaterial);
            meshRenderer.material = outlineQuadMaterial;
            meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            meshRenderer.receiveShadows = false;

            UpdateOutlineQuad();
        }

        void UpdateOutlineQuad()
        {
            if (outlineQuadTransform != null && wallPart != null)
            {
                // Copying the wall part's scale stretches the unit rectangle (x from -1 to 0, z
                // from 0 to 1) to the section's size.
                var wallScale = wallPart.transform.localScale;
                var scale = new Vector3(wallScale.x, wallScale.y, wallScale.z);
                outlineQuadTransform.localScale = scale;

                var localPos = wallPart.transform.localPosition;
                // 0.002 puts the outline just above the wall part's 0.001 lift.
                localPos.y = wallHeight + 0.002f;

                // Recenters the stretched rectangle: with dimensions (1, h, 0.2), x -1..0 shifts
                // to -0.5..0.5 and z 0..0.2 shifts to -0.1..0.1.
                localPos.x += viewModel.dimensions.x / 2f;
                localPos.z -= viewModel.dimensions.z / 2f;

                outlineQuadTransform.localPosition = localPos;

                // Absolute values keep the material parameters positive when a scale component is
                // negative; z feeds scaleX and x feeds scaleY.
                outlineQuadMaterial.SetFloat(MaterialUtils.scaleXPropId, Mathf.Abs(scale.z));
                outlineQuadMaterial.SetFloat(MaterialUtils.scaleYPropId, Mathf.Abs(scale.x));
            }
        }

        void InitOutlineArc(Rapi.DetailType detailType)
        {
            var outlineArcGO = new GameObject();
            outlineArcTransform = outlineArcGO.transform;
            outlineArcTransform.SetParent(transform, false);
            var meshFilter = outlineArcGO.AddComponent<MeshFilter>();
            // For types other than door and door_double no mesh is assigned, so this object
            // renders nothing.
            SetOutlineMesh(meshFilter, detailType, OutlinePart.openingPart);
            var meshRenderer = outlineArcGO.AddComponent<MeshRenderer>();
            if (globalLineMaterial == null) { globalLineMaterial = Resources.Load<Material>("Materials/LineMaterial"); }
            outlineArcMaterial = Instantiate(globalLineMaterial);
            meshRenderer.material = outlineArcMaterial;
            meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            meshRenderer.receiveShadows = false;

            UpdateOutlineArc();
        }

		void UpdateOutlineArc()
		{
			// Runs only when a special view exists, so without one the arc object keeps its
			// default placement.
			if (outlineArcTransform != null && specialView != null)
			{
                var special = specialView.transform.localScale;
                // Uses the special view's x size on both axes so the arc stays circular with
                // radius equal to the opening width; signs follow the same flip rule as
                // UpdateSpecialized, e.g. width 0.9, flipX false, flipY true gives (-0.9, 1, 0.9).
                var localScale = new Vector3(
                    Mathf.Abs(special.x) * ((viewModel.flipX == true) ? 1 : -1),
                    special.y,
                    Mathf.Abs(special.x) * ((viewModel.flipY == true) ? 1 : -1));
                outlineArcTransform.localScale = localScale;

                var localPos = specialView.transform.localPosition;
                localPos.y = wallHeight + 0.002f;
				outlineArcTransform.localPosition = localPos;

                outlineArcMaterial.SetFloat(MaterialUtils.scaleXPropId, Mathf.Abs(localScale.z));
                outlineArcMaterial.SetFloat(MaterialUtils.scaleYPropId, Mathf.Abs(localScale.x));
            }
		}

		/// <summary>
		/// Every filter in the same case gets the same cached Mesh object, so it must not be edited
		/// for one section.
		/// </summary>
		void SetOutlineMesh(MeshFilter meshFilter, Rapi.DetailType detailType, OutlinePart part)
		{
			if (part == OutlinePart.wallPart)
			{
				if (detailType == Rapi.DetailType.window || detailType == Rapi.DetailType.window_double) {
                    // quad with strokethrough
                    if (quadStrokeThrough == null) { quadStrokeThrough = GenerateQuad(true); }
                    meshFilter.mesh = quadStrokeThrough;
				}
				else {
					// quad
                    if (quad == null) { quad = GenerateQuad(); }
                    meshFilter.mesh = quad;
                }
			}
			else if (part == OutlinePart.openingPart)
			{
				if (detailType == Rapi.DetailType.door)
				{
                    // 16 subdivisions give 17 points along the quarter circle.
                    if (arc == null) { arc = GenerateArc(16); }
                    meshFilter.mesh = arc;
                }
				else if (detailType == Rapi.DetailType.door_double)
				{
                    if (doubleArc == null) { doubleArc = GenerateDoubleArc(16); }
					meshFilter.mesh = doubleArc;
                } 
			}
		}

        /// <summary>
        /// Same ordering rule as InitSpecialized: call only after Init.
        /// </summary>
        public void Load(Rapi.CatalogItem catalogItem)
        {
            InitSpecialized(catalogItem.detailTypeEnum);
        }

        /// <summary>
        /// Subscribing to changed keeps the view in sync; the immediate UpdateView draws the first
        /// state, while the outline updates return early until InitSpecialized creates them.
        /// </summary>
        public void Init(IObjectViewModel viewModel, Transform parent, float wallHeight, bool visible = true, bool interactive = true)
        {
            this.viewModel = viewModel;
            this.wallHeight = wallHeight;

            transform.SetParent(parent, false);

            // Renderer.material returns a per-renderer copy, which is why OnRemove destroys it.
            material = wallPart.GetComponent<Renderer>().material;

            viewModel.changed += UpdateView;
            UpdateView();
        }

        public void UpdateView()
        {
            var dimensions = viewModel.dimensions;
            // UpdateOutlineQuad copies this scale, so it must be set before that call.
            wallPart.transform.localScale = dimensions;
            wallPart.transform.localPosition = new Vector3(0, wallHeight + OFFSET_Y, 0);

            if (specialView != null) 
                UpdateSpecialized(dimensions);

            UpdateOutlineQuad();

            // Set the wall dirty
            var wallsectionViewModel = viewModel as WallSectionViewModel;
            if (wallsectionViewModel != null && wallsectionViewModel.wall != null)
            {
                wallsectionViewModel.wall.SetViewDirty();
            }
        }

        /// <summary>
        /// For doors the z scale is the opening width, matching x; for windows it becomes 0.05
        /// divided by the smaller of half the wall thickness and the width.
        /// </summary>
        void UpdateSpecialized(Vector3 dimensions)
        {
            // using extremely smal scales for windows does not work correctly
            // so if it is a window, we want to calculate a relative ScaleY for the window
            // while the scale it self can be a small one

            bool flipX = viewModel.flipX;
            bool flipY = viewModel.flipY;
            float scaleY = dimensions.x;
            if (isWindow)
            {
                var wall = (viewModel as WallSectionViewModel).wall;
                float thickness = (wall != null) ? wall.thickness : viewModel.dimensions.z;
                // Example: thickness 0.2, width 1 gives min(0.1, 1) = 0.1, then 0.05 / 0.1 = 0.5.
                scaleY = Mathf.Min(thickness / 2f, scaleY);
                scaleY = 0.05f / scaleY;
            }

			// x sign follows flipX and z sign follows flipY; y scale stays 1.
			specialView.transform.localScale = new Vector3(dimensions.x * (flipX ? 1 : -1), 1, scaleY * (flipY ? 1 : -1));

            // Position is minus half the sign-adjusted dimensions: dimensions (1, 2, 0.2) with
            // flipX false and flipY true become (1, 0, 0.2), halve to (0.5, 0, 0.1), y drops to
            // -0.001, giving (-0.5, 0.001, -0.1).
            dimensions.y = 0;
            if (flipX) dimensions.x *= -1;
            if (!flipY) dimensions.z *= -1;

            // Windows get no z offset, so they stay centered across the thickness.
            if (detailType == Rapi.DetailType.window || detailType == Rapi.DetailType.window_double)
                dimensions.z = 0;

            dimensions *= 0.5f;
            dimensions.y -= OFFSET_Y;

            specialView.transform.localPosition = -dimensions;

            // Moves the arc outline onto the new scale and position.
            UpdateOutlineArc();
		}
  
        /// <summary>
        /// Unity defers Destroy to the end of the frame, so the lines after destroying this object
        /// still run on valid references.
        /// </summary>
        public void OnRemove()
        {
            Destroy(gameObject);
            viewModel.changed -= UpdateView;
            if (this.outlineQuadTransform != null) {
                GameObject.Destroy(outlineQuadTransform.gameObject);
                outlineQuadTransform = null;
            }
            if (this.outlineArcTransform != null) {
                GameObject.Destroy(outlineArcTransform.gameObject);
                outlineArcTransform = null;
            }
            // The wall part's material copy and the outlines' own copies go with the section.
            Destroy(material);
            if (outlineQuadMaterial != null) Destroy(outlineQuadMaterial);
            if (outlineArcMaterial != null) Destroy(outlineArcMaterial);
        }

        /// <summary>
        /// Active sections get the darker tint, passed on to the special view when present.
        /// </summary>
        void SetColor(bool active)
        {
            material.color = active ? activeColor : defaultColor;

            if (specialView != null)
            {
                specialView.SetColor(active ? activeColor : defaultColor);
            }
        }

        /// <summary>
        /// Builds a unit rectangle outline from x -1 to 0 and z 0 to 1: each corner appears twice
        /// with uv x of +1 and -1 and the same diagonal normal, so every side is a zero-area quad
        /// between two corner pairs. The strokethrough adds two lines across x at z 0.5 and 0.4
        /// with +x normals.
        /// </summary>
        public static Mesh GenerateQuad(bool strokeThrough = false)
        {
            // Holds √2 (about 1.414), so the diagonal normals such as (√2, 0, √2) have length 2.
            float angle = Mathf.Sqrt(2);
            int vertexCount = 8;

            if (strokeThrough)
                vertexCount += 4;

            List<Vector3> vertices = new List<Vector3>(vertexCount);
            List<Vector2> uvs = new List<Vector2>(vertexCount);
            List<Vector3> normals = new List<Vector3>(vertexCount);
            vertices.Add(new Vector3(0, 0, 0));
            vertices.Add(new Vector3(0, 0, 0));
            vertices.Add(new Vector3(-1, 0, 0));
            vertices.Add(new Vector3(-1, 0, 0));
            vertices.Add(new Vector3(-1, 0, 1));
            vertices.Add(new Vector3(-1, 0, 1));
            vertices.Add(new Vector3(0, 0, 1));
            vertices.Add(new Vector3(0, 0, 1));
            uvs.Add(new Vector2(1, 0));
            uvs.Add(new Vector2(-1, 0));
            uvs.Add(new Vector2(1, 0));
            uvs.Add(new Vector2(-1, 0));
            uvs.Add(new Vector2(1, 0));
            uvs.Add(new Vector2(-1, 0));
            uvs.Add(new Vector2(1, 0));
            uvs.Add(new Vector2(-1, 0));
            normals.Add(new Vector3(angle, 0, angle));
            normals.Add(new Vector3(angle, 0, angle));
            normals.Add(new Vector3(angle, 0, -angle));
            normals.Add(new Vector3(angle, 0, -angle));
            normals.Add(new Vector3(-angle, 0, -angle));
            normals.Add(new Vector3(-angle, 0, -angle));
            normals.Add(new Vector3(-angle, 0, angle));
            normals.Add(new Vector3(-angle, 0, angle));

            if (strokeThrough)
            {
                // Strokethrough with some thickness

                vertices.Add(new Vector3(-1, 0, 0.5f));
                vertices.Add(new Vector3(-1, 0, 0.5f));
                vertices.Add(new Vector3(0, 0, 0.5f));
                vertices.Add(new Vector3(0, 0, 0.5f));

                vertices.Add(new Vector3(-1, 0, 0.4f));
                vertices.Add(new Vector3(-1, 0, 0.4f));
                vertices.Add(new Vector3(0, 0, 0.4f));
                vertices.Add(new Vector3(0, 0, 0.4f));

                uvs.Add(new Vector2(-1, 0));
                uvs.Add(new Vector2(1, 0));
                uvs.Add(new Vector2(-1, 0));
                uvs.Add(new Vector2(1, 0));
                uvs.Add(new Vector2(1, 0));
                uvs.Add(new Vector2(-1, 0));
                uvs.Add(new Vector2(1, 0));
                uvs.Add(new Vector2(-1, 0));

                normals.Add(new Vector3(1, 0, 0));
                normals.Add(new Vector3(1, 0, 0));
                normals.Add(new Vector3(1, 0, 0));
                normals.Add(new Vector3(1, 0, 0));
                normals.Add(new Vector3(1, 0, 0));
                normals.Add(new Vector3(1, 0, 0));
                normals.Add(new Vector3(1, 0, 0));
                normals.Add(new Vector3(1, 0, 0));
            }

            Mesh m = new Mesh();
            m.SetVertices(vertices);
            m.SetUVs(0, uvs);
            m.SetUVs(1, uvs);
            m.SetNormals(normals);
            // Quads topology needs a multiple of four indices: 16 gives four quads, 24 gives six.
            m.SetIndices(strokeThrough ? quadIndicesStrokeThrough : quadIndices, MeshTopology.Quads, 0);

            return m;
        }

        /// <summary>
        /// Builds a unit quarter circle from (-1, 0) to (0, -1), then a closing point at the
        /// origin, and hands the path to LineGenerator.
        /// </summary>
        public static Mesh GenerateArc(int subDivisions = 8)
        {
            // Holds subDivisions + 1 arc points plus the origin.
            var subPoints = new Vector2[subDivisions+2];

            float angleStep = Mathf.PI * 0.5f / subDivisions;
            for(int i=0; i<=subDivisions; i++)
            {
                float angle = angleStep * i;
                int otherIndex = subDivisions - i;
                // Writes x of point i and y of the mirrored point from one cosine, so point i is
                // (-cos a, -sin a); with 16 subdivisions point 8 is about (-0.707, -0.707).
                subPoints[i].x = subPoints[otherIndex].y = -Mathf.Cos(angle);
            }
            subPoints[subDivisions+1] = Vector2.zero;

            return LineGenerator.CreateMeshFromPath(subPoints, false, new Vector2(0,-1), new Vector2(0,1));
        }

        public static Mesh GenerateDoubleArc(int subDivisions = 8)
        {
            var subPoints = new Vector2[2 * (subDivisions + 2) + 1];

            // start at the center
            subPoints[0] = Vector2.left;
            // first arc
            for(int i=0; i<=subDivisions; i++)
            {
                // Angle falls from π/2 to 0, so this arc runs from (-1, -0.5) to (-0.5, 0) around
                // center (-1, 0) with radius 0.5.
                float angle = Mathf.PI * 0.5f * (subDivisions - i) / subDivisions;

                subPoints[i + 1] = new Vector2(
                    Mathf.Cos(angle) * 0.5f - 1,
                   -Mathf.Sin(angle) * 0.5f);
            }
            // second arc
            for (int i = 0; i <= subDivisions; i++)
            {
                // Starts where the first arc ends, (-0.5, 0), and runs to (0, -0.5) around the
                // origin, repeating the shared point.
                float angle = Mathf.PI * 0.5f * (i) / subDivisions;

                subPoints[subDivisions + i + 2] = new Vector2(
                   -Mathf.Cos(angle) * 0.5f,
                    -Mathf.Sin(angle) * 0.5f
                    );
            }
            // Closes the path at the origin, right after the second arc's last point.
            subPoints[2*subDivisions + 3] = Vector2.zero;

            return LineGenerator.CreateMeshFromPath(subPoints, false, new Vector2(0, 1), new Vector2(0, 1));
        }
    }
}
