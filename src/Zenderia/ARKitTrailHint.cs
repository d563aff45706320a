/*
 * Moves a trail-rendered object in a small circling motion toward one of three waypoints: the
 * start point and two points either side of the line toward the ground point. When the pointer
 * comes within pointerDistance of the current waypoint, the target advances around the cycle
 * 0→1→2→0. A two-second coroutine advances from the start if nothing else has done so. Finalize
 * sends the object back to the start and disables both the trail and the component once it is
 * close.
 */
using UnityEngine;
using System.Collections;

namespace Zenderia
{
    [RequireComponent(typeof(TrailRenderer))]
    public class ARKitTrailHint : MonoBehaviour
    {
        [SerializeField]
        private float pointerDistance = 1.0f;
        [SerializeField]
        private float speed = 5.0f;
        [SerializeField]
        private Vector2 scale = Vector2.one;

        private TrailRenderer trailRenderer;
        private Vector3[] positions = new Vector3[3];
        private int index = 0;
        private bool finalize = false;

        void Awake()
        {
            trailRenderer = GetComponent<TrailRenderer>();
        }

        public void Init(Vector3 startPos, Vector3 groundPos)
        {
            index = 0;
            finalize = false;
            trailRenderer.Clear();
            UpdatePositions(startPos, groundPos);
            transform.position = startPos;
            enabled = true;
            trailRenderer.enabled = true;
            StartCoroutine(LeaveStartPosition());
        }

        /// <summary>
        /// After two seconds the trail moves on even if the pointer never came near the start,
        /// unless it is finishing.
        /// </summary>
        IEnumerator LeaveStartPosition()
        {
            yield return new WaitForSeconds(2);
            if (index == 0 && !finalize)
            {
                NextPos();
            }
        }

        public void SetStartPosition(Vector3 startPos)
        {
            positions[0] = startPos;
        }

        public void UpdatePositions(Vector3 startPos, Vector3 groundPos)
        {
            Vector3 dir = groundPos - startPos;
            dir.Normalize();
            // This is dir turned 90° in the XZ plane. Waypoints 1 and 2 sit 0.5 short of the
            // ground point along dir, shifted ±0.6 sideways. For example, start (0,0,0) and ground
            // (0,0,2) give (-0.6,0,1.5) and (0.6,0,1.5).
            Vector3 orthogonal = new Vector3(-dir.z, 0, dir.x);
            orthogonal *= 0.6f;
            positions[0] = startPos;
            positions[1] = positions[2] = groundPos - dir * 0.5f;
            positions[1] += orthogonal;
            positions[2] -= orthogonal;
        }

        public void SetPointerPosition(Vector3 ppos)
        {
            if (!enabled || finalize) { return; }
            // Squared distances are compared, so no square root is needed.
            if ((positions[index] - ppos).sqrMagnitude < pointerDistance * pointerDistance)
            {
                NextPos();
            }
        }

        void NextPos()
        {
            // The modulo wraps index 2 back to 0, so the three waypoints repeat in order.
            index = (index + 1) % positions.Length;
        }

        public void Finalize()
        {
            index = 0;
            finalize = true;
        }

        void Update()
        {
            var crtPos = transform.position;
            // The goal is the current waypoint plus a circular offset whose radii are scale.x and
            // scale.y, driven by real time. Each frame the object covers the fraction
            // deltaTime*speed of the remaining gap. With speed 5 at 60 fps, that is about 8% per
            // frame.
            var delta = positions[index]
                        + new Vector3(Mathf.Sin(Time.realtimeSinceStartup * speed) * scale.x, 0, Mathf.Cos(Time.realtimeSinceStartup * speed) * scale.y)
                        - crtPos;
            var newPos = crtPos + delta * (Time.deltaTime * speed);
            transform.position = newPos;

            // The limit is a squared distance, so the trail stops once it is within about 0.55 of
            // the moving goal near the start.
            if (finalize && delta.sqrMagnitude < 0.3f)
            {
                trailRenderer.enabled = false;
                enabled = false;
            }
        }
    }
}
