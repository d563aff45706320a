// Stand-in for Unity's Mesh: vertex channels and sub-meshes as plain arrays; normals, bounds and combining computed on the CPU.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum MeshTopology { Triangles = 0, Quads = 2 }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public class Mesh : Object
    {
        struct SubMesh { public int[] indices; public MeshTopology topology; }

        // the MeshFilter whose `mesh` getter made or took this instance
        internal Object owner;
        // arrays are replaced, never written in place, so copies may share them
        Vector3[] v = Array.Empty<Vector3>(), n = Array.Empty<Vector3>();
        Vector2[] uv0 = Array.Empty<Vector2>(), uv1 = Array.Empty<Vector2>();
        Vector4[] t = Array.Empty<Vector4>();
        List<SubMesh> subs = new List<SubMesh> { Empty };

        static SubMesh Empty => new SubMesh { indices = Array.Empty<int>() };
        static T[] Copy<T>(T[] a) => a == null ? Array.Empty<T>() : (T[])a.Clone();

        public Bounds bounds { get; set; }
        // as Unity, an array with fewer vertices than the indices use is refused with an error and the old ones stay
        public Vector3[] vertices
        {
            get => Copy(v);
            set
            {
                var a = Copy(value);
                foreach (var s in subs)
                    foreach (int i in s.indices)
                        if (i >= a.Length) { Debug.LogError("Mesh.vertices: " + a.Length + " vertices, fewer than the indices use"); return; }
                v = a;
            }
        }
        public Vector3[] normals { get => Copy(n); set => n = Copy(value); }
        public Vector2[] uv { get => Copy(uv0); set => uv0 = Copy(value); }
        public Vector2[] uv2 { get => Copy(uv1); set => uv1 = Copy(value); }
        public Vector4[] tangents { get => Copy(t); set => t = Copy(value); }
        public int vertexCount => v.Length;

        public int subMeshCount
        {
            get => subs.Count;
            set
            {
                while (subs.Count < value) subs.Add(Empty);
                subs.RemoveRange(value, subs.Count - value);
            }
        }

        public int[] triangles
        {
            get
            {
                var all = new List<int>();
                for (int s = 0; s < subs.Count; s++) all.AddRange(Triangles(s));
                return all.ToArray();
            }
            set
            {
                subs = new List<SubMesh> { Empty };
                SetTriangles(value, 0);
            }
        }

        internal Mesh Copy() => new Mesh { name = name + " Instance", v = v, n = n, uv0 = uv0, uv1 = uv1, t = t, subs = new List<SubMesh>(subs), bounds = bounds };

        // the sub-mesh's indices as triangles, each quad split into two
        int[] Triangles(int s)
        {
            int[] i = subs[s].indices;
            if (subs[s].topology != MeshTopology.Quads) return i;
            var r = new int[i.Length / 4 * 6];
            for (int q = 0, o = 0; o < r.Length; q += 4, o += 6)
            {
                r[o] = i[q]; r[o + 1] = i[q + 1]; r[o + 2] = i[q + 2];
                r[o + 3] = i[q]; r[o + 4] = i[q + 2]; r[o + 5] = i[q + 3];
            }
            return r;
        }

        public void SetVertices(List<Vector3> inVertices) => v = inVertices.ToArray();
        public void SetNormals(List<Vector3> inNormals) => n = inNormals.ToArray();

        public void SetUVs(int channel, List<Vector2> uvs)
        {
            // Only channels 0 and 1 are kept, so any other channel is silently ignored, where
            // Unity accepts UV channels 0 to 7.
            if (channel == 0) uv0 = uvs.ToArray();
            else if (channel == 1) uv1 = uvs.ToArray();
        }

        public void SetTriangles(int[] triangles, int submesh) => SetIndices(triangles, MeshTopology.Triangles, submesh);

        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            // A sub-mesh index past the last one grows subMeshCount here, and indices are not
            // checked against the vertex count, where Unity refuses both with an error and keeps
            // the old indices.
            if (subs.Count <= submesh) subMeshCount = submesh + 1;
            subs[submesh] = new SubMesh { indices = Copy(indices), topology = topology };
            RecalculateBounds();
        }

        public void Clear()
        {
            v = n = Array.Empty<Vector3>();
            uv0 = uv1 = Array.Empty<Vector2>();
            t = Array.Empty<Vector4>();
            subs = new List<SubMesh> { Empty };
            bounds = default;
        }

        public void RecalculateBounds()
        {
            var b = new Bounds();
            if (v.Length > 0)
            {
                Vector3 min = v[0], max = v[0];
                foreach (var p in v) { min = Vector3.Min(min, p); max = Vector3.Max(max, p); }
                b = Bounds.Span(min, max);
            }
            bounds = b;
        }

        // area-weighted: each triangle adds its unnormalised face normal to its three vertices
        public void RecalculateNormals()
        {
            var r = new Vector3[v.Length];
            for (int s = 0; s < subs.Count; s++)
            {
                int[] i = Triangles(s);
                for (int k = 0; k + 2 < i.Length; k += 3)
                {
                    Vector3 f = Vector3.Cross(v[i[k + 1]] - v[i[k]], v[i[k + 2]] - v[i[k]]);
                    r[i[k]] += f; r[i[k + 1]] += f; r[i[k + 2]] += f;
                }
            }
            for (int k = 0; k < r.Length; k++) r[k] = r[k].normalized;
            n = r;
        }

        public void CombineMeshes(CombineInstance[] combine) => CombineMeshes(combine, true, true);

        // each instance brings all its vertices, through its transform, and the triangles of its subMeshIndex into one
        // sub-mesh (every caller merges and uses the matrices)
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            // mergeSubMeshes and useMatrices are not read here, whereas Unity with false keeps one
            // sub-mesh per instance or leaves the vertices untransformed.
            var vs = new List<Vector3>(); var ns = new List<Vector3>(); var ts = new List<Vector4>();
            var u0 = new List<Vector2>(); var u1 = new List<Vector2>(); var merged = new List<int>();
            bool hn = false, ht = false, hu0 = false, hu1 = false;
            foreach (var ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) continue;
                Matrix4x4 pm = ci.transform, nm = pm.inverse.transpose;
                int o = vs.Count;
                for (int i = 0; i < m.v.Length; i++)
                {
                    vs.Add(pm.MultiplyPoint3x4(m.v[i]));
                    ns.Add(i < m.n.Length ? nm.MultiplyVector(m.n[i]).normalized : Vector3.zero);
                    Vector4 tg = i < m.t.Length ? m.t[i] : Vector4.zero;
                    Vector3 td = pm.MultiplyVector(tg).normalized;
                    ts.Add(new Vector4(td.x, td.y, td.z, tg.w));
                    u0.Add(i < m.uv0.Length ? m.uv0[i] : Vector2.zero);
                    u1.Add(i < m.uv1.Length ? m.uv1[i] : Vector2.zero);
                }
                hn |= m.n.Length > 0; ht |= m.t.Length > 0; hu0 |= m.uv0.Length > 0; hu1 |= m.uv1.Length > 0;
                merged.AddRange(Array.ConvertAll(m.Triangles(ci.subMeshIndex), i => i + o));
            }
            v = vs.ToArray();
            n = hn ? ns.ToArray() : Array.Empty<Vector3>();
            t = ht ? ts.ToArray() : Array.Empty<Vector4>();
            uv0 = hu0 ? u0.ToArray() : Array.Empty<Vector2>();
            uv1 = hu1 ? u1.ToArray() : Array.Empty<Vector2>();
            subs = new List<SubMesh> { new SubMesh { indices = merged.ToArray() } };
            RecalculateBounds();
        }

        public void MarkDynamic() { }
        /// <summary>
        /// Both of these do nothing, so after UploadMeshData(true) the mesh can still be read,
        /// where Unity would make its vertex and index data unreadable.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable) { }
    }
}
