/*
 * Turns a touch gesture with exactly count fingers into camera pan and zoom. Each frame it pans by
 * the change in the fingers' average position and zooms by the ratio of the first two touches'
 * squared spread. When the gesture ends it sends a closing call flagged true.
 */
using UnityEngine;

public class TwoFingerOrbitCameraHack : MonoBehaviour {

	public int count = 2;

	float lastDistance;
	Vector2 lastPos;
	bool moving;
	MainCamera cam;

	void Start() {
		cam = GetComponent<MainCamera>();
	}

	void Update () {
		if (Input.touchCount == count) {
			float dist = (Input.touches[0].position-Input.touches[1].position).sqrMagnitude;
			var pos = Vector2.zero;
			for (int i=0; i<count; i++)
				pos += Input.touches[i].position;
			pos *= 1/(float)count;

			if (moving) {
				cam.TwoPointPanned(pos-lastPos,false);
				cam.Scaled (dist/lastDistance,false);
			}

			lastDistance = dist;
			lastPos = pos;
			moving = true;
		} else if (moving) {
			cam.TwoPointPanned(Vector2.zero,true);
			cam.Scaled (1,true);
			moving = false;
		}
	}
}
