/*
 * Builds a room's ceiling as a mirror of its floor mesh. The floor's vertices and UVs are reused,
 * the mesh is raised by the view model's ceiling height, and its faces are flipped to point
 * downward. SetViewModel must run before Init, because Init reads the lightmap offset from the
 * view model. Init must run before UpdateMesh, because UpdateMesh fills the mesh that Init
 * creates.
 */
using UnityEngine;

namespace Zenderia {
    public class CeilingView : PlanElementView
    {
        public FloorViewModel viewModel { get; private set; }
        private Mesh mesh;

        public void SetViewModel(FloorViewModel viewModel)
        {
            base.SetViewModelInterface(viewModel);
            this.viewModel = viewModel;
        }

        public override void RequestInspector()
        {
            viewModel.RequestInspector();
        }

        public override void Init(PlanView planView)
        {
            MeshFilter meshFilter = gameObject.AddComponent<MeshFilter>();
            MeshRenderer meshRenderer = gameObject.AddComponent<MeshRenderer>();
            meshRenderer.lightmapIndex = 0;
            meshRenderer.lightmapScaleOffset = viewModel.lightmapScaleOffset;

            mesh = new Mesh();
            meshFilter.mesh = mesh;

            MaterialDispatcher materialDispatcher = MaterialDatabase.GetDefaultMaterialDispatcher(MaterialDatabase.MaterialCategory.Default);
            materialDispatcher.Assign(meshRenderer, 0);
        }

        public void UpdateMesh(MeshIngredients floorMesh, Vector3 floorPosition)
        {
            if (floorMesh.triangle == null || floorMesh.triangle.Length == 0)
            {
                Debug.LogError("floorMesh.triangle is null or empty ...");
                return;
            }

            transform.localPosition = floorPosition + new Vector3(0, viewModel.ceilingHeight, 0);


            Vector3 normal = new Vector3(0, -1, 0);

            int floorLength = floorMesh.triangle[0].Length;
            int vertLength = floorMesh.vertex.Length;

            int[] triangles = new int[floorLength];
            Vector3[] normals = new Vector3[vertLength];
            Vector4[] tangents = new Vector4[vertLength];

            // The ceiling is one flat horizontal plane seen from below, so every vertex gets the
            // same downward normal and the same x-pointing tangent.
            for (int i = 0; i < vertLength; i++) {
                normals[i] = normal;
                tangents[i] = new Vector4(1, 0.0f, 0.0f, 1.0f);
            }

            // Swapping the second and third index of each triangle reverses its winding, so floor
            // triangle (0, 1, 2) becomes (0, 2, 1) and faces down. Only the first submesh is read,
            // and its index count must be a multiple of three.
            for (int i = 0; i < floorLength; i+=3) {
                triangles[i] = floorMesh.triangle[0][i];
                triangles[i+1] = floorMesh.triangle[0][i + 2];
                triangles[i+2] = floorMesh.triangle[0][i + 1];
            }

            // Vertices go in before the indices, because SetIndices checks the indices against the
            // current vertex count; a new vertex count clears the old triangles first.
            if (mesh.vertexCount != vertLength) {
                mesh.Clear();
            }
            mesh.vertices = floorMesh.vertex;
            mesh.SetIndices(triangles, MeshTopology.Triangles, 0);
            mesh.normals = normals;
            mesh.tangents = tangents;
            mesh.uv = floorMesh.uv;
            mesh.uv2 = floorMesh.uv2;
            // Passing false keeps the mesh data readable, so later UpdateMesh calls can change it.
            mesh.UploadMeshData(false);
        }
    }
}
