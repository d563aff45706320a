/*
 * Renders a top-down silhouette of an object's meshes into a texture and shows it on a plane
 * parented under that object, as a soft shadow. AdvancedShadowGenerator is a lazily created
 * singleton that owns a disabled orthographic camera and one reusable render texture. For each
 * request it aims the camera at the parent, calls Render, draws the parent's furniture-layer
 * meshes with a depth material in OnPostRender, copies the result into the shadow's Texture2D and
 * blurs it. AdvancedShadow keeps that texture and the ratio of padded plane size to object size,
 * so UpdateSize can rescale the plane without rendering again, while UpdateShadow renders into the
 * same texture again.
 */
using UnityEngine;

public class AdvancedShadow : ShadowPlane
{
    public Texture2D shadowTexture { get; private set; }

    private Vector2 shadowPlaneScaleRatio;

    /// <summary>
    /// Reading renderer.material gives this renderer its own material instance, so setting
    /// mainTexture changes only this shadow plane.
    /// </summary>
    public void SetTexture(Texture2D texture)
    {
        this.shadowTexture = texture;
        Renderer renderer = GetComponent<Renderer>();
        Material material = renderer.material;
        material.mainTexture = texture;
        renderer.material = material;
    }

    /// <summary>
    /// The stored ratio per axis is padded plane size divided by object size; if GetShadowPlaneSize
    /// turned (2, 1) into (3, 2), the ratio would be (1.5, 2). A zero dimension makes that axis
    /// infinite or NaN.
    /// </summary>
    public static AdvancedShadow CreateShadow(Transform transform, Vector2 dimensions2d, bool highQuality = false, bool hidden = false)
    {
        Vector2 shadowDimensions2d = AdvancedShadowGenerator.GetShadowPlaneSize(dimensions2d);
        shadowDimensions2d.x /= dimensions2d.x;
        shadowDimensions2d.y /= dimensions2d.y;
        AdvancedShadow shadow = AdvancedShadowGenerator.CreateShadowPlane(transform, dimensions2d, highQuality, hidden);
        shadow.shadowPlaneScaleRatio = shadowDimensions2d;
        return shadow;
    }

    public void UpdateHeight(float newHeight)
    {
        transform.localPosition = new Vector3(0, newHeight, 0);
    }

    /// <summary>
    /// Reuses the ratio from CreateShadow or UpdateShadow: with ratio (1.5, 2) and newSize (2, 1)
    /// the local scale is (3, 1, 2) before the world-to-local factor, and Y stays 1 so the plane
    /// remains flat.
    /// </summary>
    public void UpdateSize(Vector2 newSize)
    {
        Vector3 objectScale = transform.worldToLocalMatrix.lossyScale;

        transform.localScale = new Vector3(
           newSize.x * shadowPlaneScaleRatio.x * objectScale.x, 1,
            newSize.y * shadowPlaneScaleRatio.y * objectScale.x);
    }

    /// <summary>
    /// Unlike UpdateSize, this renders the silhouette again, into the existing texture and at its
    /// original resolution.
    /// </summary>
    public override void UpdateShadow(Vector2 dimensions2d)
    {
        Vector2 shadowDimensions2d = AdvancedShadowGenerator.GetShadowPlaneSize(dimensions2d);
        shadowDimensions2d.x /= dimensions2d.x;
        shadowDimensions2d.y /= dimensions2d.y;
        AdvancedShadowGenerator.UpdateShadowPlane(this, dimensions2d);
        this.shadowPlaneScaleRatio = shadowDimensions2d;
    }

}

public class AdvancedShadowGenerator : MonoBehaviour
{

    public const float MAX_DISTANCE = 1;
    private const float scaleFactor = 2;
    private const float maxRatioFactor = 0.25f;
    private const float maxGrowth = 2;
    private const int sizeLowQuality = 128;
    private const int sizeHighQuality = 512;

    private static AdvancedShadowGenerator _instance;

    private static AdvancedShadowGenerator Instance
    {
        get
        {
            // AddComponent runs Awake at once, which sets _instance and calls Init, so the camera
            // exists before any render request.
            if (_instance == null) {
                // setup plane
                GameObject gameObject = new GameObject("ShadowPlaneCreator");
                _instance = gameObject.AddComponent<AdvancedShadowGenerator>();
            }
            return _instance;
        }
    }

    void Awake()
    {
        // A second generator neither replaces the existing one nor creates a camera of its own.
        if (_instance == null)
        {
            _instance = this;
            Init();
        }
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            myCamera = null;
            renderTexture.DiscardContents();
            Destroy(renderTexture);
            renderTexture = null;
            depthMaterial = null;
            _instance = null;
        }
    }

    void Init()
    {
        // The camera stays disabled so it renders only when CreateShadowPlaneImplementation calls
        // Render, and a culling mask of 0 keeps it from drawing scene objects itself; all geometry
        // comes from OnPostRender, over a white background.
        myCamera = gameObject.AddComponent<Camera>();
        myCamera.enabled = false;
        myCamera.orthographic = true;
        myCamera.transform.eulerAngles = new Vector3(-90, 0, 0); // look downwards

        myCamera.nearClipPlane = 0.01f;
        myCamera.farClipPlane = 1;

        myCamera.backgroundColor = Color.white;
        myCamera.clearFlags = CameraClearFlags.SolidColor;
        myCamera.cullingMask = 0;

        depthMaterial = Resources.Load<Material>("Materials/OrthographicDepth");
    }

    private Transform target;
    private Camera myCamera;
    private RenderTexture renderTexture;
    private Material depthMaterial;

    public static AdvancedShadow CreateShadowPlane(Transform parent, Vector2 size, bool highQuality = false, bool hidden = false)
    {
        var advancedShadow = Instantiate(Resources.Load<AdvancedShadow>("Prefabs/AdvancedShadowPlane"));
        advancedShadow.transform.SetParent(parent, false);

        // The texture is square and mipmapped, 128 or 512 pixels per side.
        int textureSize = highQuality ? sizeHighQuality : sizeLowQuality;
        Texture2D image = new Texture2D(textureSize, textureSize, TextureFormat.ARGB32, true);

        return Instance.CreateShadowPlaneImplementation(advancedShadow, parent, size, image, hidden);
    }

    /// <summary>
    /// Passes the shadow's existing texture, so the render keeps its resolution, and hidden stays
    /// at its default of false.
    /// </summary>
    public static void UpdateShadowPlane(AdvancedShadow shadow, Vector2 size)
    {
        Instance.CreateShadowPlaneImplementation(shadow, shadow.transform.parent, size, shadow.shadowTexture);
    }

    private AdvancedShadow CreateShadowPlaneImplementation(AdvancedShadow advancedShadow, Transform parent, Vector2 size,
        Texture2D image, bool hidden = false)
    {
        int imageWidth = image.width;

        // OnPostRender reads target during Render below, so it must be set first.
        this.target = parent;

        Vector2 planeSize2D = GetShadowPlaneSize(size);

        // The camera sits just below ground at y -0.01; with the extra -90 degrees around X its
        // forward axis points up through the object, so the near plane 0.009 and far plane
        // MAX_DISTANCE cover roughly the first unit above the floor.
        Vector3 targetPosition = parent.position;
        targetPosition.y = -0.01f;
        myCamera.transform.position = targetPosition;
        myCamera.transform.rotation = parent.rotation * Quaternion.Euler(-90, 0, 0); // look downwards

        Vector3 parentScale = parent.localScale;

        Vector2 planeSize2DHalf = planeSize2D * 0.5f;
        // The orthographic extents are half the padded plane size times the parent's local scale,
        // so plane size (3, 2) at scale 1 gives a 3 by 2 view.
        myCamera.projectionMatrix =
            Matrix4x4.Ortho(
                parentScale.x * planeSize2DHalf.x,
                parentScale.x * -planeSize2DHalf.x,
                parentScale.z * -planeSize2DHalf.y,
                parentScale.z * planeSize2DHalf.y,
                0.009f, // shifted by a little bit to not overlap with the floor
                MAX_DISTANCE
                );

        // The render texture is rebuilt only when the requested width differs, for example when
        // switching between 128 and 512 pixel shadows.
        if (renderTexture == null || renderTexture.width != imageWidth)
        {
            if (renderTexture != null) Destroy(renderTexture);
            renderTexture = new RenderTexture(imageWidth, imageWidth, 16);
            myCamera.targetTexture = renderTexture;
        }

        // lets render that track!
        // save current active renderTexture
        RenderTexture activeRenderTexture = RenderTexture.active;
        // assign our renderTexture
        RenderTexture.active = renderTexture;
        // render the camera to this texture
        myCamera.Render();

        // create image and retrieve it from texture
        image.ReadPixels(new Rect(0f, 0f, imageWidth, imageWidth), 0, 0);
        // ReadPixels copies from RenderTexture.active, hence the swap around Render; Apply(true)
        // uploads the pixels and rebuilds mipmaps, and the blur radius is a twenty-fifth of the
        // width by integer division, 5 pixels at 128 and 20 at 512.
        image.Apply(true);

        // restore rendertextur
        RenderTexture.active = activeRenderTexture;

        // bluriness!?
        LinearBlur.Blur(image, imageWidth / 25, 1);

        if (hidden)
        {
            RendererUtils.HideAllRenderers(advancedShadow.transform);
        }

        // The plane's local height is the parent's world Y, and its scale is the padded size times
        // the scale of the parent's world-to-local matrix, with X used for both horizontal axes.
        advancedShadow.SetTexture(image);
        advancedShadow.UpdateHeight(parent.position.y);

        Vector3 objectScale = parent.worldToLocalMatrix.lossyScale;

        advancedShadow.transform.localScale = new Vector3(
            planeSize2D.x * objectScale.x,
            1,
            planeSize2D.y * objectScale.x);

        return advancedShadow;
    }

    /// <summary>
    /// Unity calls this after myCamera renders because both share a GameObject; each mesh is drawn
    /// with pass 0 of the depth material and its own world matrix.
    /// </summary>
    public void OnPostRender()
    {
        if (depthMaterial == null)
        {
            Debug.LogError("OrthogonalDepth material not set");
            return;
        }
        depthMaterial.SetPass(0);
        MeshFilter[] childMeshes = target.GetComponentsInChildren<MeshFilter>();
        foreach (MeshFilter mf in childMeshes)
        {
            if (mf == null)
            {
                continue;
            }
            // Only meshes whose layer mask shares a bit with CombinedFurnitureMask add to the
            // shadow.
            if ((Zenderia.Layer.GetMask(mf.gameObject.layer) & Zenderia.Layer.CombinedFurnitureMask) == 0)
            {
                continue;
            }

            Matrix4x4 localToWorld = mf.transform.localToWorldMatrix;
            Mesh mesh = mf.sharedMesh;
            // Falls back to the mesh property when sharedMesh is null, and skips the filter if
            // both are missing.
            if (mesh == null)
            {
                mesh = mf.mesh;
                if (mesh == null)
                {
                    continue;
                }
            }
            Graphics.DrawMeshNow(mesh, localToWorld);
        }

    }

    /// <summary>
    /// CreateShadow, UpdateShadow and the renderer all size the plane here, so the stored ratio
    /// matches the area the camera captures.
    /// </summary>
    public static Vector2 GetShadowPlaneSize(Vector2 size)
    {
        return ShadowPlane.NiceShadowSize(size, scaleFactor, maxRatioFactor, maxGrowth);
    }
}
