/*
 * Drives the scene's global lighting from a list of LightingSetting presets and an optional
 * runtime reflection probe. Awake registers a single instance, applies the preset at
 * currentSettingId, and starts a loop that re-renders a cubemap every half second while
 * dynamicLightProbe is on. Switching the probe on builds a hidden camera and a cubemap and makes
 * that cubemap the custom reflection source. Switching it off hides the camera and reapplies the
 * current preset. A coroutine kept in fogCoroutine fades the fog density, and each new fade
 * cancels the one before it.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Manages lighting in the scene.
/// </summary>
public class LightingManager : MonoBehaviour
{
    public bool setSkybox = true;
    public const float fogDensityFar = 0.01f;
    public const float fogDensityNear = 0.04f;

    /// <summary>
    /// Handle of the running fog fade, or null once that fade has finished; SetFogDensity stops it
    /// before starting another.
    /// </summary>
    private Coroutine fogCoroutine;
    private Coroutine setDynamicLightProbeDeferred;

    /// <summary>
    /// The sun.
    /// </summary>
    public Light sun;
    /// <summary>
    /// The floor material.
    /// </summary>
    public Material floorMaterial;

    /// <summary>
    /// Current lighting setting id.
    /// </summary>
    public int currentSettingId;
    /// <summary>
    /// Array of LightingSettings.
    /// </summary>
    public LightingSetting[] settings;

    #region Core
    private static LightingManager instance = null;

    /// <summary>
    /// Get the lighting manager instance in the scene.
    /// </summary>
    public static LightingManager Instance
    {
        get
        {
            // If Awake has not registered a manager yet, one is searched for on first access. If
            // none is found, the error is logged and null is returned, and the next access
            // searches again.
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(LightingManager)) as LightingManager;

                if (instance == null) { Debug.LogError("LightingManager instance does not exist"); }
            }

            return instance;
        }
    }

    /// <summary>
    /// Check if instance exists in the scene.
    /// </summary>
    public static bool exists { get { return instance != null; } }
    #endregion

    #region Light Probe specifics
    private bool _dynamicLightProbe = false;

    /// <summary>
    /// Enables reflection probe updates.
    /// </summary>
    public bool dynamicLightProbe
    {
        get
        {
            return _dynamicLightProbe;
        }
        set
        {
            if (_dynamicLightProbe != value)
            {
                _dynamicLightProbe = value;
                if (setDynamicLightProbeDeferred != null)
                {
                    StopCoroutine(setDynamicLightProbeDeferred);
                    setDynamicLightProbeDeferred = null;
                }

                if (value)
                {
                    InitLightProbe();
                }
                else
                {
                    // The camera exists here because the flag starts false and this branch runs
                    // only on a change from true, which means InitLightProbe ran earlier.
                    lightProbeCamera.gameObject.SetActive(false);
                    // Reapplying the preset puts back the preset's own reflection source in place
                    // of the probe cubemap.
                    SetSetting(settings[currentSettingId]);
                }
            }
        }
    }

    #endregion

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Debug.LogWarning("LightingManager: there can only be one");
            Destroy(gameObject);
        }
        else
        {
            instance = this;
            if (settings.Length > 0)
            {
                // Keeps currentSettingId a valid index, and applies that setting at start.
                currentSettingId = Mathf.Min(settings.Length - 1, currentSettingId);
                SetSetting(settings[currentSettingId]);
            }
            // Runs for the whole life of this component and checks the flag on each pass, so it is
            // not started and stopped with the flag.
            StartCoroutine(LightProbeUpdater());
        }
    }

    private void OnDestroy()
    {
        if (lightProbeCamera != null)
        {
            Destroy(lightProbeCamera.gameObject);
            lightProbeCamera = null;
        }
        if (cubemap != null)
        {
            Destroy(cubemap);
            cubemap = null;
        }
    }

    IEnumerator LightProbeUpdater()
    {
        while (true)
        {
            if (_dynamicLightProbe) { UpdateLightProbe(); }
            yield return new WaitForSeconds(0.5f);
        }
    }

    #region LightProbes
    Camera lightProbeCamera = null;
    Cubemap cubemap = null;
    private Vector3 forward;

    void InitLightProbe()
    {
        if (lightProbeCamera == null)
        {
            // Created once and then reused. The camera stays disabled so it draws only through
            // RenderToCubemap, sees only the Cubemap layer (30), and clips at 10 units.
            var go = new GameObject("LightProbe");
            go.transform.position = new Vector3(0, 1, 0);
            lightProbeCamera = go.AddComponent<Camera>();
            lightProbeCamera.enabled = false;
            lightProbeCamera.nearClipPlane = fogDensityFar;
            lightProbeCamera.farClipPlane = 10;
            lightProbeCamera.cullingMask = Zenderia.Layer.CubemapMask;
        }

        lightProbeCamera.gameObject.SetActive(true);

        if (cubemap == null)
        {
            cubemap = new Cubemap(64, TextureFormat.RGB24, true);
        }
        RenderSettings.defaultReflectionMode = UnityEngine.Rendering.DefaultReflectionMode.Custom;
        // http://docs.unity3d.com/ScriptReference/RenderSettings-customReflection.html
        RenderSettings.customReflection = cubemap;
    }

    public Camera GetLightprobeCamera()
    {
        return lightProbeCamera;
    }

    public void SetFogDensity(float density = 0, float duration = 0)
    {
        if (fogCoroutine != null)
        {
            StopCoroutine(fogCoroutine);
        }

        fogCoroutine = StartCoroutine(SetFogDensityRoutine(density, duration));
    }

    /// <summary>
    /// Fades linearly from the current density. Example: from 0.01 to 0.04 over 2 seconds, the
    /// density after 1 second is 0.01 + 0.03 × 0.5 = 0.025. Fog is switched on at the start only
    /// when the target is above zero, so a fade to zero keeps the fog visible until the end and
    /// turns it off then. With a duration of 0 the target applies at once.
    /// </summary>
    private IEnumerator SetFogDensityRoutine(float density, float duration = 0)
    {
        var src = RenderSettings.fogDensity;
        var time = 0f;
        var fogEnabled = density > 0;
        if (fogEnabled)
        {
            RenderSettings.fog = fogEnabled;
        }
        while (time < duration)
        {
            RenderSettings.fogDensity = src + (density - src) * (time / duration);
            time += Time.deltaTime;
            yield return null;
        }
        RenderSettings.fogDensity = density;
        RenderSettings.fog = fogEnabled;
        fogCoroutine = null;
    }

    public void SetLightProbePosition(Vector3 position, Vector3 forward)
    {
        // Does nothing while the probe is off. The stored forward is flattened onto the horizontal
        // plane and normalized, so (0, 1, 1) becomes (0, 0, 1).
        if (_dynamicLightProbe)
        {
            lightProbeCamera.transform.position = position;
            this.forward = forward;
            this.forward.y = 0;
            this.forward.Normalize();
        }
    }

    public void SetLightProbeParameters(float lightProbeSaturation, float lightProbeValueGain)
    {

    }

    void UpdateLightProbe()
    {
        // The shader LOD is capped at 100 and the sun is switched off only for the render, so the
        // cubemap is captured without the sun's light. Both are restored right after the render.
        var temp = Shader.globalMaximumLOD;
        Shader.globalMaximumLOD = 100;
        sun.enabled = false;
        lightProbeCamera.RenderToCubemap(cubemap);
        sun.enabled = true;
        Shader.globalMaximumLOD = temp;
    }
    #endregion

    #region Settings
    void NextSetting()
    {
        // Wraps around: with three presets, id 2 is followed by 0. With fewer than two presets it
        // returns without switching.
        if (settings.Length < 2) { return; }
        var newSettingId = (currentSettingId + 1) % settings.Length;
        SetSetting(settings[newSettingId]);
        currentSettingId = newSettingId;
    }

    public void SetSetting(LightingSetting newSettings)
    {
        // Apply writes the global ambient, skybox and reflection state first, which replaces the
        // probe cubemap as the reflection source even while dynamicLightProbe is on. sun must be
        // assigned, while a missing floor material is skipped.
        newSettings.Apply(setSkybox);
        sun.transform.eulerAngles = newSettings.sunDirection;
        sun.color = newSettings.sunColor;
        sun.intensity = newSettings.sunIntensity;

        if (floorMaterial != null)
        {
            floorMaterial.color = newSettings.floorColor;
        }
    }
    #endregion
}
