using UnityEngine;

namespace Zenderia.Configurator
{
    /// <summary>
    /// Computes the mesh's tangents from its triangles, uvs and normals: per vertex the sum of the
    /// uv u-directions of its triangles, made orthogonal to the normal; w holds the handedness of
    /// the uv mapping.
    /// </summary>
    public static class TangentSolver
    {
        public static void Solve(ref Mesh mesh)
        {
            Vector3[] vertices = mesh.vertices;
            Vector3[] normals = mesh.normals;
            Vector2[] uv = mesh.uv;
            int[] triangles = mesh.triangles;
            var uDirections = new Vector3[vertices.Length];
            var vDirections = new Vector3[vertices.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                int i0 = triangles[i], i1 = triangles[i + 1], i2 = triangles[i + 2];
                Vector3 e1 = vertices[i1] - vertices[i0], e2 = vertices[i2] - vertices[i0];
                Vector2 t1 = uv[i1] - uv[i0], t2 = uv[i2] - uv[i0];
                float det = t1.x * t2.y - t2.x * t1.y;
                if (det == 0) continue;
                Vector3 u = (e1 * t2.y - e2 * t1.y) / det;
                Vector3 v = (e2 * t1.x - e1 * t2.x) / det;
                uDirections[i0] += u; uDirections[i1] += u; uDirections[i2] += u;
                vDirections[i0] += v; vDirections[i1] += v; vDirections[i2] += v;
            }
            var tangents = new Vector4[vertices.Length];
            for (int i = 0; i < vertices.Length; i++)
            {
                Vector3 n = normals[i];
                Vector3 t = (uDirections[i] - n * Vector3.Dot(n, uDirections[i])).normalized;
                float w = Vector3.Dot(Vector3.Cross(n, t), vDirections[i]) < 0 ? -1f : 1f;
                tangents[i] = new Vector4(t.x, t.y, t.z, w);
            }
            mesh.tangents = tangents;
        }
    }
}
