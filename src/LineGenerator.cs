/*
 * Builds line geometry for Unity meshes from 2D or 3D points. GenerateStrokeHelper appends one
 * four-vertex quad per segment into caller-owned lists, so repeated calls build up one mesh's
 * data. CreateArcPath samples a quarter circle as 2D points. CreateMeshFromPath turns any 2D point
 * sequence, such as that arc, into a quad strip with two vertices per point, bisector directions
 * in the normals and side-dependent widths in the first UV channel.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The class handles for generation of a Line Mesh.
/// </summary>
public static class LineGenerator
{
    /// <summary>
    /// Generates the stroke helper.
    /// </summary>
    /// <param name="fromPos">From position.</param>
    /// <param name="toPos">To position.</param>
    /// <param name="direction">Direction.</param>
    /// <param name="vertices">Vertices.</param>
    /// <param name="uv">Uv.</param>
    /// <param name="normals">Normals.</param>
    /// <param name="indices">Indices.</param>
    public static void GenerateStrokeHelper(Vector3 fromPos, Vector3 toPos, Vector3 direction,
        List<Vector3> vertices, List<Vector2> uv, List<Vector3> normals, List<int> indices)
    {
        // The new quad's indices start after whatever earlier calls already added to the shared
        // vertex list.
        int offset = vertices.Count;

        // Each end gets two vertices at the same position that differ only in UV x sign (-1 or
        // +1), while UV y marks start (-1) or end (+1).
        vertices.Add(fromPos);
        vertices.Add(fromPos);
        vertices.Add(toPos);
        vertices.Add(toPos);

        uv.Add(new Vector2(-1, -1));
        uv.Add(new Vector2(1, -1));
        uv.Add(new Vector2(-1, 1));
        uv.Add(new Vector2(1, 1));

        normals.Add(direction);
        normals.Add(direction);
        normals.Add(direction);
        normals.Add(direction);

        // The quad runs from-start, to-start, to-end, from-end; e.g. with offset 4 the indices are
        // 4, 6, 7, 5.
        indices.Add(offset);
        indices.Add(offset + 2);
        indices.Add(offset + 3);
        indices.Add(offset + 1);
    }

    /// <summary>
    /// Creates the arc path.
    /// </summary>
    /// <returns>The arc path.</returns>
    /// <param name="subDivisions">Sub divisions.</param>
    public static List<Vector2> CreateArcPath(int subDivisions = 16)
    {
        List<Vector2> path = new List<Vector2>();
        // Angle step so that subDivisions steps cover 0 to π/2; the loop runs subDivisions+1 times
        // to include both ends.
        float st = Mathf.PI/(2f*subDivisions);
        for(var i = 0; i <= subDivisions; i++)
        {
            float t = st * i;
            // Point on a unit circle centred at (1,0), running from (0,0) to (1,1); with
            // subDivisions 2 the points are (0,0), (0.293,0.707), (1,1).
            Vector2 p = new Vector2(1f - Mathf.Cos(t), Mathf.Sin(t));
            path.Add(p);
        }
        return path;
    }

    /// <summary>
    /// Creates the mesh from path.
    /// </summary>
    /// <returns>The mesh from path.</returns>
    /// <param name="path">Path.</param>
    /// <param name="closed">If set to <c>true</c> closed.</param>
    /// <param name="startMedian">Start median.</param>
    /// <param name="endMedian">End median.</param>
    public static Mesh CreateMeshFromPath(Vector2[] path, bool closed = false, Vector2? startMedian = null, Vector2? endMedian = null)
    {
        Mesh mesh = new Mesh();

        int nb_points = path.Length;
        int verCount = nb_points * 2;
        var vertices = new List<Vector3>(verCount);
        var uv0 = new List<Vector2>(verCount);
        var uv1 = new List<Vector2>(verCount);
        var normals = new List<Vector3>(nb_points);
        // A closed path needs one quad per point, including the one back to the start: 4 ×
        // nb_points indices, which equals verCount * 2.
        var indices = closed ? new int[verCount * 2] : new int[verCount * 2 + 4];

        Vector2 p, pPrev, pNext;
        Vector3 v3;
        Vector2 uv, uv1v;
        Vector3 normal;

        // Starting at the last index makes the first point's previous neighbour the final point,
        // which closed paths need; nextPoint wraps the same way through the modulo.
        int lastPoint = nb_points - 1;
        int nextPoint;
        int points;
        int it = 0;
        for(points = 0; points < nb_points; points++)
        {
            nextPoint = (points+1) % nb_points;
            p = path[points];
            pPrev = path[lastPoint];
            pNext = path[nextPoint];

            int offset = vertices.Count;

            Vector2 pPrevDiff = p - pPrev;
            Vector2 pNextDiff = pNext - p;

            Vector2 pPrevMedian = pPrevDiff.normalized;
            Vector2 pNextMedian = pNextDiff.normalized;

            // Open paths have no neighbour beyond their ends, so both directions at an end copy
            // the one real segment, and startMedian or endMedian can replace the stored direction.
            if(!closed && points == 0)
            {
                pPrevMedian = pNextMedian;
                normal = startMedian.HasValue ? startMedian.Value : pNextMedian;
            }
            else if(!closed && points == nb_points-1)
            {
                pNextMedian = pPrevMedian;
                normal = endMedian.HasValue ? endMedian.Value : pPrevMedian;
            }
            else
            {
               // Interior points store the bisector of the incoming and outgoing unit directions;
               // a turn from (1,0) to (0,1) gives (0.707,0.707).
               normal = (pPrevMedian + pNextMedian).normalized;
            }

            v3 = MeshUtils.V2toV3(p);
            vertices.Add(v3);
            vertices.Add(v3);
            Vector3 normal3 = MeshUtils.V2toV3(normal);
            normals.Add(normal3);
            normals.Add(normal3);

            // d is the cosine between the bisector and the outgoing segment, so uv.x = 1/d grows
            // as the turn sharpens: for the 90° turn above d is 0.707 and uv.x becomes 1.414. The
            // open path's last point keeps 1, and a d of 0 is skipped to avoid dividing by zero.
            float d = Vector2.Dot(normal, pNextMedian);

            uv = new Vector2(1f, 0f);
            if(d != 0f)
            {
                if(closed || points != nb_points-1)
                {
                    uv.x /= d;
                }
            }
            uv1v = new Vector2(-uv.x, 0f);

            uv0.Add(uv1v);
            uv0.Add(uv);

            uv1v.x /= Mathf.Sqrt(2);
            uv.x /= Mathf.Sqrt(2);

            uv1.Add(new Vector2(-1, 0));
            uv1.Add(new Vector2(1, 0));

            // From the second point on, a quad joins the previous pair to the current pair; with
            // offset 4 it is 2, 3, 5, 4.
            if(offset > 1)
            {
                indices[it+0] = offset - 2;
                indices[it+1] = offset - 1;
                indices[it+2] = offset + 1;
                indices[it+3] = offset + 0;

                it += 4;
            }
            // Closed paths add one last quad from the final pair back to vertices 1 and 0.
            if(closed && points == nb_points - 1)
            {
                indices[it+0] = vertices.Count - 2;
                indices[it+1] = vertices.Count - 1;
                indices[it+2] = 1;
                indices[it+3] = 0;
                it += 4;
            }

            lastPoint = points;
        }

        mesh.SetVertices(vertices);
        mesh.SetUVs(0, uv0);
        mesh.SetUVs(1, uv1);
        mesh.SetNormals(normals);
        mesh.SetIndices(indices, MeshTopology.Quads, 0);

        return mesh;
    }
}
