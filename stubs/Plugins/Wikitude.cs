// Stand-in for the Wikitude SDK's instant tracking: the tracker plays the device (held DeviceHeightAboveGround over the floor) and reports each state change on its next Update.
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Wikitude
{
    public enum InstantTrackingState
    {
        Initializing,
        Tracking
    }

    public class InstantTarget
    {
    }

    public class InstantTracker : MonoBehaviour
    {
        [Serializable]
        public class OnStateChangedEvent : UnityEvent<InstantTrackingState> { }

        [Serializable]
        public class OnTargetEvent : UnityEvent<InstantTarget> { }

        public OnStateChangedEvent OnStateChanged = new OnStateChangedEvent();
        public OnTargetEvent OnInitializationStarted = new OnTargetEvent();
        public OnTargetEvent OnInitializationStopped = new OnTargetEvent();
        public OnTargetEvent OnSceneRecognized = new OnTargetEvent();
        public OnTargetEvent OnSceneLost = new OnTargetEvent();

        public float DeviceHeightAboveGround { get; set; }

        InstantTrackingState state;
        InstantTrackingState? requested;
        bool started;
        readonly InstantTarget target = new InstantTarget();

        public void SetState(InstantTrackingState newState)
        {
            requested = newState;
        }

        /// <summary>
        /// Nothing is tracked from camera input here, unlike the SDK; events fire only on the first
        /// frame and for states requested through SetState.
        /// </summary>
        void Update()
        {
            if (!started)
            {
                started = true;
                OnInitializationStarted.Invoke(target);
            }
            if (requested == null)
                return;
            InstantTrackingState previous = state;
            state = requested.Value;
            requested = null;
            OnStateChanged.Invoke(state);
            if (state == previous)
                return;
            if (state == InstantTrackingState.Tracking)
            {
                OnInitializationStopped.Invoke(target);
                OnSceneRecognized.Invoke(target);
            }
            else
            {
                OnSceneLost.Invoke(target);
                OnInitializationStarted.Invoke(target);
            }
        }

        /// <summary>As the SDK, after the scripts' updates: the camera stands DeviceHeightAboveGround over the floor (y = 0).</summary>
        void LateUpdate()
        {
            var camera = FindObjectOfType<WikitudeCamera>();
            if (camera == null)
                return;
            Vector3 p = camera.transform.position;
            p.y = DeviceHeightAboveGround;
            camera.transform.position = p;
        }
    }

    public class WikitudeCamera : MonoBehaviour
    {
        Texture2D cameraTexture;

        /// <summary>
        /// A blank 1x1 texture, made on first read, takes the place of the SDK's live camera image.
        /// </summary>
        public Texture CameraTexture => cameraTexture ??= new Texture2D(1, 1);
    }
}
