// SKELETON generated from the API survey; to be replaced by real code
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Rendering;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Networking;
namespace UnityEngine
{
    public partial class Animator : Behaviour
    {
        public void SetBool(string name, bool value) => throw null;
    }

    public partial class Camera : Behaviour
    {
        public bool allowHDR { get; set; }
        public Color backgroundColor { get; set; }
        public CameraClearFlags clearFlags { get; set; }
        public int cullingMask { get; set; }
        public float depth { get; set; }
        public float farClipPlane { get; set; }
        public float fieldOfView { get; set; }
        public static Camera main { get; }
        public float nearClipPlane { get; set; }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; }
        public Matrix4x4 projectionMatrix { get; set; }
        public void Render() => throw null;
        public bool RenderToCubemap(Cubemap cubemap) => throw null;
        public void ResetProjectionMatrix() => throw null;
        public Ray ScreenPointToRay(Vector3 pos) => throw null;
        public Vector3 ScreenToWorldPoint(Vector3 position) => throw null;
        public RenderTexture targetTexture { get; set; }
        public Ray ViewportPointToRay(Vector3 pos) => throw null;
        public Vector3 WorldToScreenPoint(Vector3 position) => throw null;
        public Vector3 WorldToViewportPoint(Vector3 position) => throw null;
    }

    public enum CameraClearFlags { Depth, Skybox, SolidColor }

    public partial struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public partial class Cubemap : Texture
    {
        public Cubemap(int width, TextureFormat textureFormat, bool mipChain) { }
    }

    public enum FilterMode { Trilinear }

    public static partial class GL
    {
        public static void Begin(int mode) => throw null;
        public static void Color(Color c) => throw null;
        public static void End() => throw null;
        public const int LINES = 1;
        public static void Vertex(Vector3 v) => throw null;
    }

    public static partial class Graphics
    {
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) => throw null;
    }

    public static partial class GUI
    {
        public static bool Button(Rect position, string text) => throw null;
    }

    public enum HideFlags { HideAndDontSave }

    public static partial class ImageConversion
    {
        public static byte[] EncodeToJPG(Texture2D tex) => throw null;
        public static byte[] EncodeToPNG(Texture2D tex) => throw null;
        public static bool LoadImage(Texture2D tex, byte[] data) => throw null;
    }

    public partial class Light : Behaviour
    {
        public Color color { get; set; }
        public float intensity { get; set; }
    }

    public partial class Material : Object
    {
        public Material(Material source) { }
        public Material(Shader shader) { }
        public Color color { get; set; }
        public void DisableKeyword(string keyword) => throw null;
        public void EnableKeyword(string keyword) => throw null;
        public Color GetColor(int nameID) => throw null;
        public float GetFloat(int nameID) => throw null;
        public Texture GetTexture(int nameID) => throw null;
        public bool HasProperty(int nameID) => throw null;
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureScale { get; set; }
        public int renderQueue { get; set; }
        public void SetColor(int nameID, Color value) => throw null;
        public void SetFloat(int nameID, float value) => throw null;
        public void SetInt(string name, int value) => throw null;
        public void SetOverrideTag(string tag, string val) => throw null;
        public bool SetPass(int pass) => throw null;
        public void SetTexture(string name, Texture value) => throw null;
        public void SetTextureOffset(string name, Vector2 value) => throw null;
        public void SetTextureScale(string name, Vector2 value) => throw null;
        public Shader shader { get; set; }
    }

    public partial class Mesh : Object
    {
        public Mesh() { }
        public Bounds bounds { get; set; }
        public void Clear() => throw null;
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices) => throw null;
        public void CombineMeshes(CombineInstance[] combine) => throw null;
        public void MarkDynamic() => throw null;
        public Vector3[] normals { get; set; }
        public void RecalculateBounds() => throw null;
        public void RecalculateNormals() => throw null;
        public void SetIndices(int[] indices, MeshTopology topology, int submesh) => throw null;
        public void SetNormals(List<Vector3> inNormals) => throw null;
        public void SetTriangles(int[] triangles, int submesh) => throw null;
        public void SetUVs(int channel, List<Vector2> uvs) => throw null;
        public void SetVertices(List<Vector3> inVertices) => throw null;
        public int subMeshCount { get; set; }
        public Vector4[] tangents { get; set; }
        public int[] triangles { get; set; }
        public void UploadMeshData(bool markNoLongerReadable) => throw null;
        public Vector2[] uv { get; set; }
        public Vector2[] uv2 { get; set; }
        public int vertexCount { get; }
        public Vector3[] vertices { get; set; }
    }

    public partial class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
        public Mesh sharedMesh { get; set; }
    }

    public partial class MeshRenderer : Renderer
    {
    }

    public enum MeshTopology { Quads, Triangles }

    public static partial class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public abstract partial class Renderer : Component
    {
        public bool enabled { get; set; }
        public int lightmapIndex { get; set; }
        public Vector4 lightmapScaleOffset { get; set; }
        public Material material { get; set; }
        public Material[] materials { get; set; }
        public bool receiveShadows { get; set; }
        public ShadowCastingMode shadowCastingMode { get; set; }
        public Material sharedMaterial { get; set; }
        public Material[] sharedMaterials { get; set; }
    }

    public static partial class RenderSettings
    {
        public static Color ambientEquatorColor { get; set; }
        public static Color ambientGroundColor { get; set; }
        public static float ambientIntensity { get; set; }
        public static Color ambientLight { get; set; }
        public static AmbientMode ambientMode { get; set; }
        public static SphericalHarmonicsL2 ambientProbe { get; set; }
        public static Cubemap customReflection { get; set; }
        public static DefaultReflectionMode defaultReflectionMode { get; set; }
        public static bool fog { get; set; }
        public static float fogDensity { get; set; }
        public static float reflectionIntensity { get; set; }
        public static Material skybox { get; set; }
    }

    public partial class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { }
        public RenderTexture(int width, int height, int depth) { }
        public static RenderTexture active { get; set; }
        public bool autoGenerateMips { get; set; }
        public void DiscardContents() => throw null;
    }

    public enum RenderTextureFormat { ARGB32 }

    public partial class Shader : Object
    {
        public static Shader Find(string name) => throw null;
        public static int globalMaximumLOD { get; set; }
        public static int PropertyToID(string name) => throw null;
    }

    public partial class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => throw null;
    }

    public partial class SpriteRenderer : Renderer
    {
        public Vector2 size { get; set; }
        public Sprite sprite { get; set; }
    }

    public abstract partial class Texture : Object
    {
        public int anisoLevel { get; set; }
        public FilterMode filterMode { get; set; }
        public virtual int height { get; set; }
        public virtual int width { get; set; }
    }

    public partial class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { }
        public Texture2D(int width, int height) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) => throw null;
        public void Apply(bool updateMipmaps) => throw null;
        public TextureFormat format { get; }
        public Color[] GetPixels() => throw null;
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) => throw null;
        public void ReadPixels(Rect source, int destX, int destY) => throw null;
        public void SetPixels(Color[] colors) => throw null;
    }

    public enum TextureFormat { ARGB32, RGB24 }

    public partial class TrailRenderer : Renderer
    {
        public void Clear() => throw null;
    }
}
// contract: Unity members the stand-in's own parts use (beyond what src calls)
namespace UnityEngine
{
    public partial class Camera
    {
        public float aspect { get => throw null; set => throw null; }
        public Rect rect { get => throw null; set => throw null; }
        public Rect pixelRect => throw null;
        public int pixelWidth => throw null;
        public int pixelHeight => throw null;
        public Matrix4x4 worldToCameraMatrix => throw null;
        public Matrix4x4 cameraToWorldMatrix => throw null;
        public static Camera[] allCameras => throw null;
        public Vector3 ViewportToScreenPoint(Vector3 position) => throw null;
        public Vector3 ScreenToViewportPoint(Vector3 position) => throw null;
        public Vector3 ViewportToWorldPoint(Vector3 position) => throw null;
    }
    public partial class Renderer { public Bounds bounds => throw null; }
}
