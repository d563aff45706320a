/*
 * Wikitude-based AR view that drives an InstantTracker between Initializing and Tracking. It
 * reacts to tracker callbacks by showing or hiding content and notifying native code, and
 * recentres content in front of the camera when a scene is recognized. State changes are
 * serialized: only one SetState request is in flight at a time. Later requests overwrite
 * desiredState and are issued when OnTrackingStateChanged reports the previous change. Scale is
 * clamped and mirrored into the grid distance.
 */
using System.Collections;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.EventSystems;
using Wikitude;
using Rapi;

namespace Zenderia
{
    public class ARWikitudeMain : ARMain
    {
        [SerializeField]
        private InstantTracker wikiTracker;

        [SerializeField]
        private WikitudeCamera wikiCamera;

        private float _scale = 1.0f;
        public float scale
        {
            get
            {
                return _scale;
            }

            set
            {
                // Scale is clamped to the range 1 to 2, so 3 becomes 2 and 0.5 becomes 1; the same
                // value goes to all three axes and to the grid distance.
                _scale = Mathf.Clamp(value, 1f, 2f);
                root.localScale = new Vector3(_scale, _scale, _scale);

                if (grid != null)
                {
                    grid.distance = _scale;
                }
            }
        }

        private const float initialScale = 1.25f;
        bool wikitudeIsChangingState;
        private InstantTrackingState trackingState;
        private InstantTrackingState desiredState;

        private bool sceneTracking;

        [DllImport("ZenderiaCoreJNI", EntryPoint = "onMarkerFound")]
        private static extern void onMarkerFound();

        [DllImport("ZenderiaCoreJNI", EntryPoint = "onMarkerLost")]
        private static extern void onMarkerLost();

        public override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();

            StartCoroutine(SetWikitudeSettings());

            EnableGestures(false);
            scale = initialScale;
        }

        IEnumerator SetWikitudeSettings()
        {
            // We need to wait for a frame in order to
            // set up the correct height above ground.
            // Unfortunately the Wikitude SDK re-calculates
            // the required parameters just in the LateUpdate,
            // therefore our set-up has to happen after that
            yield return null;
            if (wikiTracker != null)
            {
                wikiTracker.DeviceHeightAboveGround = DEVICE_HEIGHT_STANDING;
            }
        }

        /// <summary>
        /// With a recognized scene, root is placed on the ground in front of the camera; otherwise
        /// root returns to the origin with zero rotation.
        /// </summary>
        override public void ResetTransformation()
        {
            base.ResetTransformation();

            if (sceneTracking)
            {
                ReCenterPlan();
            }
            else
            {
                ResetRootTransformation();
            }
        }

        void ReCenterPlan()
        {
            // Casts a ray through the horizontal centre at 35% of the screen height and intersects
            // it with the y = 0 plane.
            Ray ray = wikiCamera.GetComponent<Camera>().ViewportPointToRay(new Vector3(0.5f, 0.35f));
            Vector3 point;
            if (LinearAlgebraUtils.IntersectRayYPlane(ray, 0, out point))
            {
                root.localPosition = point;
                Vector3 dir = ray.direction;
                // The vertical part is dropped so the rotation is only about the up axis; root
                // faces back along the flattened view direction.
                dir.y = 0;
                root.localRotation= Quaternion.LookRotation(-dir, Vector3.up);
            }
            else
            {
                Debug.LogWarning("Couldn't re-center plan");
            }
        }

        protected override void InitRealtimeReflection()
        {
            base.InitRealtimeReflection();

            // pass the camera texture used for reflection to the
            // reflection sphere by setting its main texture
            if (reflectionSphereRenderer != null)
            {
                reflectionSphereRenderer.material.mainTexture = wikiCamera.CameraTexture;
            }
        }

        public override void Quit()
        {
            // If the tracker is still tracking, it is sent back to Initializing before quitting.
            if (trackingState == InstantTrackingState.Tracking)
            {
                SetTrackerState(InstantTrackingState.Initializing);
            }

            base.Quit();
        }

        void EnableGestures(bool enabled)
        {
        }

        protected override float rotationOffset
        {
            get
            {
                // LandscapeLeft and Portrait use the base offset; any other orientation turns it
                // by 180°, so 155 becomes -25.
                if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft || Input.deviceOrientation == DeviceOrientation.Portrait)
                {
                    return base.rotationOffset;
                }
                else
                {
                    return base.rotationOffset - 180f;
                }
            }
        }

        /// <summary>
        /// The latest request is always recorded. A new SetState is issued only when no change is
        /// pending; otherwise OnTrackingStateChanged issues it later.
        /// </summary>
        private void SetTrackerState(InstantTrackingState newState)
        {
            desiredState = newState;
            if (!wikitudeIsChangingState)
            {
                wikitudeIsChangingState = true;
                wikiTracker.SetState(desiredState);
            }
        }

        /// <summary>
        /// Resets the transform first, then requests Tracking only when no scene is recognized yet.
        /// </summary>
        public override void StartTracking()
        {
            ResetTransformation();
            if (!sceneTracking)
            {
                SetTrackerState(InstantTrackingState.Tracking);
            }
        }

        public override void StopTracking()
        {
            sceneTracking = false;
            SetTrackerState(InstantTrackingState.Initializing);
        }

        public void OnTargetsLoaded()
        {
        }

        public void OnErrorLoadingTargets(int nr, string message)
        {
            Debug.LogErrorFormat("OnTargetsLoadError {0}: {1}", nr, message);
        }

        public void OnTrackingStateChanged(InstantTrackingState newState)
        {
            // Clearing the pending flag before the comparison below lets a request that arrived
            // during the change be issued now.
            trackingState = newState;
            wikitudeIsChangingState = false;
            switch (newState)
            {
                case InstantTrackingState.Initializing:
                    EnableGestures(false);
                    sceneTracking = false;
                    break;
                case InstantTrackingState.Tracking:
                    EnableGestures(true);
                    break;
            }

            if (desiredState != trackingState)
            {
                SetTrackerState(desiredState);
            }
        }

        /// <summary>
        /// Starting initialization shows the content without a recognized scene; recognizing a
        /// scene marks sceneTracking so ResetTransformation recentres on the ground.
        /// </summary>
        public void OnInitializationStarted(InstantTarget target)
        {
            sceneTracking = false;
            OnTrackChanged(true);
        }

        public void OnInitializationStopped(InstantTarget target)
        {
            OnTrackChanged(false);
        }

        public void OnSceneRecognized(InstantTarget target)
        {
            sceneTracking = true;
            OnTrackChanged(true);
        }

        public void OnSceneLost(InstantTarget target)
        {
            sceneTracking = false;
            OnTrackChanged(false);
        }

        public void OnCameraFailure()
        {
            Debug.LogError("OnCameraFailure");
        }

        /// <summary>
        /// Losing tracking clears the selection. Both the plan and the single object view follow
        /// the tracking flag for visibility, and native code is told whether the marker was found
        /// or lost.
        /// </summary>
        private void OnTrackChanged(bool tracking)
        {
            if (!tracking)
            {
                SelectionManager.ClearSelection();
            }
            if (plan != null && plan.viewObject != null)
            {
                plan.viewObject.visible = tracking;
            }
            if (planObjectView != null)
            {
                planObjectView.visible = tracking;
            }

            if (tracking)
            {
                onMarkerFound();
            }
            else
            {
                onMarkerLost();
            }
        }
    }
}
