// Stand-in for Unity's lights, scene render settings and the UnityEngine.Rendering enums: plain state, nothing is lit.
using System.Runtime.CompilerServices;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    /// <summary>
    /// Each of these enums holds only some of Unity's members, with the same numbers Unity gives
    /// them.
    /// </summary>
    public enum AmbientMode { Trilight = 1, Flat = 3 }
    public enum CompareFunction { Always = 8 }
    public enum DefaultReflectionMode { Skybox = 0, Custom = 1 }
    public enum RenderQueue { Geometry = 2000, AlphaTest = 2450, Transparent = 3000 }
    public enum ShadowCastingMode { Off = 0, On = 1 }

    // 9 coefficients for each of red, green and blue
    public struct SphericalHarmonicsL2
    {
        [InlineArray(27)] struct Coefficients { float e; }

        Coefficients c;

        public float this[int rgb, int coefficient] { get => c[rgb * 9 + coefficient]; set => c[rgb * 9 + coefficient] = value; }
    }
}

namespace UnityEngine
{
    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static float fogDensity { get; set; } = 0.01f;
        /// <summary>
        /// This starts at 0, which Unity names Skybox but which has no name in this stub's
        /// AmbientMode.
        /// </summary>
        public static AmbientMode ambientMode { get; set; }
        public static Color ambientLight { get; set; }
        public static Color ambientEquatorColor { get; set; }
        public static Color ambientGroundColor { get; set; }
        public static float ambientIntensity { get; set; } = 1f;
        public static SphericalHarmonicsL2 ambientProbe { get; set; }
        public static Material skybox { get; set; }
        public static DefaultReflectionMode defaultReflectionMode { get; set; }
        public static Cubemap customReflection { get; set; }
        public static float reflectionIntensity { get; set; } = 1f;
    }
}
