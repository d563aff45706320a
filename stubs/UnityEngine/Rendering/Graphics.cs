// Stand-in for Unity's immediate-mode drawing and quality state: GL, Graphics and GUI draw nothing.
namespace UnityEngine
{
    public enum HideFlags { HideAndDontSave = 61 }

    public static class GL
    {
        public const int LINES = 1;
        public static void Begin(int mode) { }
        public static void Color(Color c) { }
        public static void Vertex(Vector3 v) { }
        public static void End() { }
    }

    public static class Graphics
    {
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) { }
    }

    public static class GUI
    {
        public static bool Button(Rect position, string text) => false;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }
}
