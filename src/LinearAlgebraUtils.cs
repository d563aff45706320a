using System;
using UnityEngine;

/// <summary>
/// Linear algebra method utility.
/// </summary>
public static class LinearAlgebraUtils
{
    /// <summary>
    /// Round the vector to a precision.
    /// </summary>
    public static Vector3 UnsharpenVector(Vector3 theVector1)
    {
        // Math.Round to 2 decimals rounds midpoints to even: 0.125 becomes 0.12, 1.234 becomes
        // 1.23.
        var x = (float)Math.Round(theVector1.x, 2);
        var y = (float)Math.Round(theVector1.y, 2);
        var z = (float)Math.Round(theVector1.z, 2);

        return new Vector3(x, y, z);
    }

    /// <summary>
    /// Get intersect ray with y plane.
    /// </summary>
    public static bool IntersectRayYPlane(this Ray ray, float y, out Vector3 result)
    {
        // A ray parallel to the plane never meets it. Otherwise the hit is origin + direction·(y −
        // origin.y)/direction.y, even when that lies behind the origin. Example: origin (0,2,0),
        // direction (1,−1,0), y 0 gives (2,0,0).
        if (ray.direction.y == 0)
        {
            result = Vector3.zero;
            return false;
        }

        result.x = (ray.origin.x * ray.direction.y - ray.direction.x * ray.origin.y + ray.direction.x * y) / ray.direction.y;
        result.y = y;
        result.z = (ray.direction.y * ray.origin.z + y * ray.direction.z - ray.origin.y * ray.direction.z) / ray.direction.y;

        return true;
    }

    /// <summary>
    /// Get intersect line with line.
    /// </summary>
    public static bool Intersects(Vector3 line1Point1, Vector3 line1Point2, Vector3 line2Point1, Vector3 line2Point2, ref Vector3 intersection)
    {
        // Works in the XZ plane; y does not enter the test. Rounding to 0.01 first makes nearly
        // parallel lines give an exact zero denominator.
        line1Point1 = UnsharpenVector(line1Point1);
        line1Point2 = UnsharpenVector(line1Point2);
        line2Point1 = UnsharpenVector(line2Point1);
        line2Point2 = UnsharpenVector(line2Point2);

        // Get A,B of first line - points : ps1 to pe1
        float A1 = line1Point2.z - line1Point1.z; // y = z -> bc of undercross
        float B1 = line1Point1.x - line1Point2.x;

        // Get A,B of second line - points : ps2 to pe2
        float A2 = line2Point2.z - line2Point1.z; // y = z -> bc of undercross
        float B2 = line2Point1.x - line2Point2.x;

        // Get denominator
        float denominator = A1 * B2 - A2 * B1;

        // Parallel or coincident lines return false and leave intersection unchanged.
        if (denominator == 0)
            return false;

        float r = (line1Point1.z - line2Point1.z) * (line2Point2.x - line2Point1.x) - (line1Point1.x - line2Point1.x) * (line2Point2.z - line2Point1.z);
        float s = ((line1Point1.z - line2Point1.z) * (line1Point2.x - line1Point1.x) - (line1Point1.x - line2Point1.x) * (line1Point2.z - line1Point1.z));

        float distance = r / denominator; // line 1 
        float distance2 = s / denominator; // line 2

        if (distance > 1.0f)
        {
            var direction = line1Point2 - line1Point1;
            intersection = line1Point1 + direction * Mathf.Abs(distance);
            return true;
        }
        else if (distance < 0.0f)
        {
            // For a negative parameter d, p1 + (p1 − p2)·|d| equals p1 + d·(p2 − p1).
            var direction = line1Point1 - line1Point2;
            intersection = line1Point1 + direction * Mathf.Abs(distance);
            return true;
        }
        else
        {
            var direction = line1Point2 - line1Point1;
            intersection = line1Point1 + direction * Mathf.Abs(distance);
            return true;
        }
    }

    /// <summary>
    /// Where the line through a1 and a2 meets the line through b1 and b2; false, with the point
    /// zero, when they are parallel.
    /// </summary>
    public static bool LineLineIntersectionPoint(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2, out Vector2 intersection)
    {
        Vector2 da = a2 - a1, db = b2 - b1, ab = b1 - a1;
        float denominator = da.x * db.y - da.y * db.x;
        if (Mathf.Abs(denominator) <= 1e-6f * da.magnitude * db.magnitude)
        {
            intersection = Vector2.zero;
            return false;
        }
        intersection = a1 + da * ((ab.x * db.y - ab.y * db.x) / denominator);
        return true;
    }

    /// <summary>
    /// Get intersect line with line.
    /// </summary>
    public static bool IntersectSpecial(Vector2 line1Point, Vector2 line2Point1, Vector2 line2Point2, ref Vector2 intersection)
    {

        // Tests whether the ray from line1Point towards +x meets the segment
        // line2Point1–line2Point2.
        Vector2 lineVector2 = line2Point2 - line2Point1;
        Vector2 lineDir2 = lineVector2.normalized;
        float t;

        if (lineDir2.y != 0)
        {
            t = ((line1Point.y - line2Point1.y) / lineDir2.y);
        }
        else
        {
            //Special case 1: parallel vectors      
            if (line1Point.y == line2Point1.y && Mathf.Abs(line2Point1.x - line1Point.x) + Mathf.Abs(line2Point2.x - line1Point.x) == Mathf.Abs(lineVector2.x))
            {
                // For a horizontal segment this is true only if the point lies on it, by exact
                // float comparison. Example: (1,0) on (0,0)–(4,0) gives 1 + 3 = 4.
                intersection = line1Point;
                return true;
            }
            else
            {
                return false;
            }
        }

        // lineDir2 has unit length, so t is a distance and must lie within the segment length.
        if (t < 0 || t > lineVector2.magnitude)
            return false;

        intersection = line2Point1 + lineDir2 * t;

        return intersection.x >= line1Point.x;

    }

    public static void PlanePlaneIntersection(Plane plane1, Plane plane2, out Vector3 linePoint, out Vector3 lineVec)
    {
        // Parallel planes give a zero lineVec and a zero denominator, so both outputs stay zero.
        linePoint = Vector3.zero;
        lineVec = Vector3.zero;

        //We can get the direction of the line of intersection of the two planes by calculating the 
        //cross product of the normals of the two planes. Note that this is just a direction and the line
        //is not fixed in space. 
        lineVec = Vector3.Cross(plane1.normal, plane2.normal);

        //Next is to calculate a point on the line to fix it's position. This is done by finding a vector from
        //the plane2 location, moving parallel to it's plane, and intersecting plane1. To prevent rounding
        //errors, this vector also has to be perpendicular to lineDirection. To get this vector, calculate
        //the cross product of the normal of plane2 and the lineDirection.      
        Vector3 ldir = Vector3.Cross(plane2.normal, lineVec);

        float denominator = Vector3.Dot(plane1.normal, ldir);

        //Prevent divide by zero and rounding errors.
        if (Mathf.Abs(denominator) > 0.000001f)
        {

            // A Unity plane holds the points where dot(normal, p) + distance = 0, so
            // −normal·distance lies on it when the normal has unit length.
            Vector3 plane1ToPlane2 = (plane1.normal * plane1.distance) * -1 - (plane2.normal * plane2.distance) * -1;
            float t = Vector3.Dot(plane1.normal, plane1ToPlane2) / denominator;
            linePoint = ((plane2.normal * plane2.distance) * -1) + t * ldir;
        }
    }

    public static void ClosestPoint(Vector3 linePoint, Vector3 lineDirection, Vector3 otherLinePoint, Vector3 otherLineDirection, out Vector3 point)
    {
        // Returns the point on the first line closest to the second. Parallel directions make wxv
        // zero and 1/sqrMagnitude infinite, so the components are not finite.
        Vector3 w = otherLinePoint - linePoint;
        Vector3 wxv = Vector3.Cross(otherLineDirection, lineDirection);
        Vector3 p = Vector3.Cross(w, wxv) * (1.0f / wxv.sqrMagnitude);
        float sec = Vector3.Dot(p, otherLineDirection);
        point = linePoint + (sec * lineDirection);
    }

    public static float ClosestDistance(Vector3 linePoint, Vector3 lineDirection, Vector3 point)
    {
        // Returns the squared distance from point to the infinite line. Example: point (0,2,0) and
        // a line through the origin along x give 4.
        return Vector3.Cross(point - linePoint, point - (linePoint + lineDirection)).sqrMagnitude / lineDirection.sqrMagnitude;
    }

    public static Quaternion QuaternionFromMatrix(Matrix4x4 m)
    {
        Quaternion q;
        q = new Quaternion();

        // Magnitudes come from the diagonal; Max(0, …) keeps rounding from feeding Sqrt a
        // negative. Signs are copied from the off-diagonal differences. Mathf.Sign(0) is 1, so a
        // zero difference keeps the positive root.
        q.w = Mathf.Sqrt(Mathf.Max(0, 1 + m[0, 0] + m[1, 1] + m[2, 2])) / 2;
        q.x = Mathf.Sqrt(Mathf.Max(0, 1 + m[0, 0] - m[1, 1] - m[2, 2])) / 2;
        q.y = Mathf.Sqrt(Mathf.Max(0, 1 - m[0, 0] + m[1, 1] - m[2, 2])) / 2;
        q.z = Mathf.Sqrt(Mathf.Max(0, 1 - m[0, 0] - m[1, 1] + m[2, 2])) / 2;
        q.x *= Mathf.Sign(q.x * (m[2, 1] - m[1, 2]));
        q.y *= Mathf.Sign(q.y * (m[0, 2] - m[2, 0]));
        q.z *= Mathf.Sign(q.z * (m[1, 0] - m[0, 1]));

        return q;
    }

    /// <summary>
    /// Counter-clockwise angle of point2 − point1 from +x, from 0 to 360: (0,1) gives 90 and (0,−1)
    /// gives 270.
    /// </summary>
    public static float FullAngle(Vector2 point1, Vector2 point2)
    {
        Vector2 theVector = point2 - point1;
        Vector2 xAxis = new Vector2(1, 0);

        float angle = Vector2.Angle(theVector, xAxis);

        Vector3 cross = Vector3.Cross(theVector, xAxis);

        if (cross.z > 0)
        {
            angle = 360 - angle;
        }

        return angle;
    }

    /// <summary>
    /// Counter-clockwise turn from vector2 to vector1, from 0 to 360. Example: vector1 (1,0) and
    /// vector2 (0,1) give 270.
    /// </summary>
    public static float Angle(Vector2 vector1, Vector2 vector2)
    {
        float angle = Vector2.Angle(vector1, vector2);

        Vector3 cross = Vector3.Cross(vector1, vector2);

        if (cross.z > 0)
        {
            angle = 360 - angle;
        }

        return angle;
    }

    public static float ClampAngle(float angle, float min, float max)
    {
        // Wraps only once: −370 becomes −10 before clamping, but −800 stays below −360.
        if (angle < -360)
            angle += 360;
        if (angle > 360)
            angle -= 360;
        return Mathf.Clamp(angle, min, max);
    }

    /// <summary>
    /// Shoelace formula, signed: positive for counter-clockwise vertices, negative for clockwise.
    /// The unit square (0,0),(1,0),(1,1),(0,1) gives 1, and an empty array gives 0.
    /// </summary>
    public static float Area(Vector2[] points)
    {
        int N = points.Length;
        float A = 0.0f;
        for (int p = N - 1, q = 0; q < N; p = q++)
        {
            A += points[p].x * points[q].y - points[q].x * points[p].y;
        }
        return A * 0.5f;
    }
}
