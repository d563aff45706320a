// SKELETON plug-in types; to be replaced
namespace Wikitude { }
namespace UnityEngine.XR.iOS
{
    public struct ARCamera { }
    public struct UnityARMatrix4x4 { public Vector4 column0, column1, column2, column3; public UnityARMatrix4x4(Vector4 c0, Vector4 c1, Vector4 c2, Vector4 c3) { column0 = c0; column1 = c1; column2 = c2; column3 = c3; } }
    public class UnityARVideo : MonoBehaviour { }
}
