/*
 * Holds shared numeric settings, input axis names and default sizes as compile-time constants.
 */
using UnityEngine;

namespace Zenderia {
    public class Constants {

        public const string AssetRevision = "12";

        /// <summary>
        /// At 200 pixels per meter, a 5 m span covers 1000 pixels.
        /// </summary>
        public const int TOP_IMAGE_PIXEL_PER_METER = 200;
        public const int THUMBNAIL_SIZE = 320;
        public const int PLAN_THUMBNAIL_SIZE_X = 720;
        public const int PLAN_THUMBNAIL_SIZE_Y = 520;
        public const int PLAN_PRINT_SIZE_MAX = 4000;
        public const float defaultAvatarEyeHeight = 1.6f;

        //Input Axes
        public const string InputMouseScrollWheel = "Mouse ScrollWheel";
        public const string InputKeyboardZoom = "KeyboardZoom";
        public const string InputMoveHorizontalAxis = "JoystickHorizontal";
        public const string InputMoveVerticalAxis = "JoystickVertical";
        public const string InputRotateHorizontalAxis = "JoystickSecondaryHorizontal";
        public const string InputRotateVerticalAxis = "JoystickSecondaryVertical";
        public const string InputHorizontal = "Horizontal";
        public const string InputVertical = "Vertical";
        public const string InputHorizontalQE = "HorizontalQE";
        public const string InputVerticalSW = "VerticalSW";
        public const string InputHorizontalStrafe = "HorizontalStrafe";
        /// <summary>
        /// Static readonly rather than const, because a Vector3 cannot be a compile-time constant.
        /// </summary>
        public static readonly Vector3 defaultDimensions = new Vector3(0.7f, 0.9f, 0.7f);

        public const float metaWallThickness = 0.1f;
        public const float metaWallHeight = 0.1f;

        // Mouse button indices used for Input.GetMouseButton()
        public const int MOUSE_BUTTON_LEFT = 0;

    }

}
