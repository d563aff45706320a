using UnityEngine;


public abstract class ScreenElement {
	public static float SqrDistance(Vector2 point, Vector2 otherPoint) {
		return (point - otherPoint).sqrMagnitude;
	}

	/// <summary>
	/// Returns the squared distance from the point to the segment. factor is the position of the
	/// nearest point along the segment, from 0 to 1.
	/// </summary>
	public static float SqrDistance(Vector2 P, ScreenLine S, out float factor) { // segment distance algortihm from geomalgorithms.com
		var d1 = S.end - S.start;
		var d2 = P - S.start;

		var c1 = Vector2.Dot(d2, d1);

		// nearest point is start
		if (c1 <= 0) {
			factor = 0f;
			return (P - S.start).sqrMagnitude;
		}

		var c2 = Vector2.Dot(d1, d1);

		// nearest point is end
		if (c2 <= c1) {
			factor = 1f;
			return (P - S.end).sqrMagnitude;
		}

		// nearest point in between
		factor = c1 / c2;

		var Pb = S.start + factor * d1;
		return (P - Pb).sqrMagnitude;
	}
}
