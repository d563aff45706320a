/*
 * Defines a 2D affine transform stored as two rows of three floats, with an implied bottom row of
 * 0, 0, 1. The constructors and the ToString output take the x row (m00, m10, m20) and then the y
 * row (m01, m11, m21). The extension methods at the end apply the transform to points with
 * translation, or to vectors without it. SRT builds a transform from scale, rotation and
 * translation, and operator * chains two transforms.
 */
using UnityEngine;

public struct Matrix3x3 {

	/// <summary>
	/// The values 1,0,0,0,1,0 make the identity: unit x and y rows with no translation.
	/// </summary>
	public static Matrix3x3 identity = new Matrix3x3(1,0,0,0,1,0);

	/// <summary>
	/// The first index is the column and the second the row, so m20 and m21 hold the x and y
	/// translation.
	/// </summary>
	public float m00;
	public float m01;
	public float m10;
	public float m11;
	public float m20;
	public float m21;

	public Matrix3x3(float a11, float a12, float a13, float a21, float a22, float a23) {
		this.m00 = a11;
		this.m10 = a12;
		this.m20 = a13;
		this.m01 = a21;
		this.m11 = a22;
		this.m21 = a23;
	}

	public Matrix3x3(Vector3 a1, Vector3 a2) {
		this.m00 = a1.x;
		this.m10 = a1.y;
		this.m20 = a1.z;
		this.m01 = a2.x;
		this.m11 = a2.y;
		this.m21 = a2.z;
	}

	/// <summary>
	/// Composes affine transforms so that m2 is applied first and m1 second; m1's translation is
	/// added after m2's translation is carried through m1's linear part.
	/// </summary>
	public static Matrix3x3 operator *(Matrix3x3 m1, Matrix3x3 m2) {
		float a = m1.m00 * m2.m00 + m1.m10 * m2.m01;
		float b = m1.m00 * m2.m10 + m1.m10 * m2.m11;
		float c = m1.m00 * m2.m20 + m1.m10 * m2.m21 + m1.m20;

		float d = m1.m01 * m2.m00 + m1.m11 * m2.m01;
		float e = m1.m01 * m2.m10 + m1.m11 * m2.m11;
		float f = m1.m01 * m2.m20 + m1.m11 * m2.m21 + m1.m21;
		return new Matrix3x3(a, b, c, d, e, f);
	}

	/// <summary>
	/// Scales all six entries, translation included, so the result also scales the translated
	/// output.
	/// </summary>
	public static Matrix3x3 operator *(Matrix3x3 m, float f) {
		m.m00 *= f;
		m.m01 *= f;
		m.m10 *= f;
		m.m11 *= f;
		m.m20 *= f;
		m.m21 *= f;
		return m;
	}

	public static Matrix3x3 operator *(float f, Matrix3x3 m) {
		m.m00 *= f;
		m.m01 *= f;
		m.m10 *= f;
		m.m11 *= f;
		m.m20 *= f;
		m.m21 *= f;
		return m;
	}

	/// <summary>
	/// Copies src.m00, src.m10 and src.m20 into the x row and src.m01, src.m11 and src.m21 into the
	/// y row, in that order.
	/// </summary>
	public static explicit operator Matrix3x3(Matrix4x4 src) {
		return new Matrix3x3(src.m00, src.m10, src.m20, src.m01, src.m11, src.m21);
	}

	/// <summary>
	/// The translation is run through the scale and rotation, so a point p maps to SR(p + t).
	/// Example: scale (2,2), rotation 0 and translation (1,0) give m00 = 2, m11 = 2, m20 = 2 and
	/// m21 = 0, so (0,0) maps to (2,0).
	/// </summary>
	public static Matrix3x3 SRT(Vector2 scale, float rotation, Vector2 translation) {
		Matrix3x3 result = identity;
		// m20 and m21 first hold cos and sin of the rotation in radians; they are replaced by the
		// translation below. Zero skips the trig calls.
		result.m20  = (rotation == 0f) ? 1f : Mathf.Cos(rotation);
		result.m21  = (rotation == 0f) ? 0f : Mathf.Sin(rotation);
		result.m00 = scale.x * result.m20;
		result.m10 = scale.x * -result.m21;
		result.m01 = scale.y * result.m21;
		result.m11 = scale.y * result.m20;
		// These lines read m00, m10, m01 and m11, so they must run after the rotation and scale
		// entries are filled in.
		result.m20 = result.m00 * translation.x + result.m10 * translation.y;
		result.m21 = result.m01 * translation.x + result.m11 * translation.y;
		return result;
	}

	/// <summary>
	/// Prints the x row and then the y row, in the same order the six-value constructor takes.
	/// </summary>
	public override string ToString() {
		return string.Format("[{0},{1},{2},{3},{4},{5}]",m00,m10,m20,m01,m11,m21);
	}
}

public static class ExtensionMethods
{
	/// <summary>
	/// Adds the translation column, so the result is for positions and not directions.
	/// </summary>
	public static Vector2 MultiplyPoint(this Matrix3x3 m, Vector2 point) {
		Vector2 res;
		res.x = m.m00 * point.x + m.m10 * point.y + m.m20;
		res.y = m.m01 * point.x + m.m11 * point.y + m.m21;
		return res;
	}

	public static Vector3 MultiplyPoint(this Matrix3x3 m, Vector3 point) {
		Vector3 res;
		res.x = m.m00 * point.x + m.m10 * point.y + m.m20;
		res.y = m.m01 * point.x + m.m11 * point.y + m.m21;
		// z passes through unchanged, so a Vector3 is transformed only in its x/y plane.
		res.z = point.z;
		return res;
	}

	/// <summary>
	/// Leaves out m20 and m21, so translation has no effect on directions.
	/// </summary>
	public static Vector2 MultiplyVector(this Matrix3x3 m, Vector2 vec) {
		Vector2 res;
		res.x = m.m00 * vec.x + m.m10 * vec.y;
		res.y = m.m01 * vec.x + m.m11 * vec.y;
		return res;
	}

	public static Vector3 MultiplyVector(this Matrix3x3 m, Vector3 vec) {
		Vector3 res;
		res.x = m.m00 * vec.x + m.m10 * vec.y;
		res.y = m.m01 * vec.x + m.m11 * vec.y;
		res.z = vec.z;
		return res;
	}
}
