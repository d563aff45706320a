/*
 * Holds one environment lighting preset as serialized fields and writes it into Unity's global
 * RenderSettings when Apply is called. LightingManager.SetSetting calls Apply and then copies
 * sunDirection, sunColor, sunIntensity and floorColor onto its own sun and floor material. Apply
 * itself never reads those four fields.
 */
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Class represents an enviroment lighting setting.
/// </summary>
[System.Serializable]
public class LightingSetting : UnityEngine.MonoBehaviour
{
    public Material skyboxMaterial;
    public Cubemap reflectionMap;
    public float reflectionIntensity = 1.0f;
    /// <summary>
    /// LightingManager assigns this to the sun's eulerAngles, so it is read as rotation angles in
    /// degrees.
    /// </summary>
    public Vector3 sunDirection = Vector3.down;
    public Color sunColor = Color.white;
    public float sunIntensity = 0.2f;
    public Color floorColor;

    /// <summary>
    /// Only Trilight reads the three ambient colors and ambientIntensity. Every other mode takes
    /// its ambient light from the spherical harmonics fields below.
    /// </summary>
    public AmbientMode ambientMode = AmbientMode.Flat;
    public Color ambientSky = new Color(0.900f, 0.882f, 0.8631f);
    public Color ambientEquatorColor = new Color(0.6273f, 0.6048f, 0.5904f);
    public Color ambientGroundColor = new Color(0.8082f, 0.7767f, 0.7452f);
    public float ambientIntensity = 1.0f;
    public Color staticShadeBright = new Color(0.98431373f, 0.98431373f, 0.98431373f);
    public Color staticShadeDark = new Color(0.88627451f, 0.890196079f, 0.878431378f);

    /// <summary>
    /// Twenty-seven values make up the nine coefficients of an L2 spherical harmonics probe. The
    /// digit is the coefficient index from 0 to 8, and the letter is the color channel.
    /// </summary>
    public float ambientProbe0r;
    public float ambientProbe0g;
    public float ambientProbe0b;
    public float ambientProbe1r;
    public float ambientProbe1g;
    public float ambientProbe1b;
    public float ambientProbe2r;
    public float ambientProbe2g;
    public float ambientProbe2b;
    public float ambientProbe3r;
    public float ambientProbe3g;
    public float ambientProbe3b;
    public float ambientProbe4r;
    public float ambientProbe4g;
    public float ambientProbe4b;
    public float ambientProbe5r;
    public float ambientProbe5g;
    public float ambientProbe5b;
    public float ambientProbe6r;
    public float ambientProbe6g;
    public float ambientProbe6b;
    public float ambientProbe7r;
    public float ambientProbe7g;
    public float ambientProbe7b;
    public float ambientProbe8r;
    public float ambientProbe8g;
    public float ambientProbe8b;

    public void Apply(bool setSkybox = true)
    {
        RenderSettings.ambientMode = ambientMode;
        // Any mode other than Trilight replaces the whole ambient probe, which is indexed as
        // [channel, coefficient], so channels 0, 1 and 2 take the r, g and b fields.
        // ambientIntensity is written only in the Trilight branch, so in other modes the previous
        // intensity stays in place.
        if (ambientMode == AmbientMode.Trilight)
        {
            RenderSettings.ambientLight = ambientSky;
            RenderSettings.ambientEquatorColor = ambientEquatorColor;
            RenderSettings.ambientGroundColor = ambientGroundColor;
            RenderSettings.ambientIntensity = ambientIntensity;
        }
        else
        {
            //https://docs.unity3d.com/ScriptReference/Rendering.SphericalHarmonicsL2-item.html
            //http://docs.unity3d.com/ScriptReference/RenderSettings-ambientProbe.html
            RenderSettings.ambientProbe = new UnityEngine.Rendering.SphericalHarmonicsL2
            {
                #region SH probes
                [0, 0] = ambientProbe0r,
                [1, 0] = ambientProbe0g,
                [2, 0] = ambientProbe0b,

                [0, 1] = ambientProbe1r,
                [1, 1] = ambientProbe1g,
                [2, 1] = ambientProbe1b,

                [0, 2] = ambientProbe2r,
                [1, 2] = ambientProbe2g,
                [2, 2] = ambientProbe2b,

                [0, 3] = ambientProbe3r,
                [1, 3] = ambientProbe3g,
                [2, 3] = ambientProbe3b,

                [0, 4] = ambientProbe4r,
                [1, 4] = ambientProbe4g,
                [2, 4] = ambientProbe4b,

                [0, 5] = ambientProbe5r,
                [1, 5] = ambientProbe5g,
                [2, 5] = ambientProbe5b,

                [0, 6] = ambientProbe6r,
                [1, 6] = ambientProbe6g,
                [2, 6] = ambientProbe6b,

                [0, 7] = ambientProbe7r,
                [1, 7] = ambientProbe7g,
                [2, 7] = ambientProbe7b,

                [0, 8] = ambientProbe8r,
                [1, 8] = ambientProbe8g,
                [2, 8] = ambientProbe8b
                #endregion
            };
        }

        // When setSkybox is false, the current skybox material is left as it is.
        if (setSkybox)
        {
            UnityEngine.RenderSettings.skybox = skyboxMaterial;
        }

        // A preset without its own reflection cubemap falls back to skybox reflections.
        // reflectionIntensity is written in either case.
        if (reflectionMap != null)
        {   //http://docs.unity3d.com/ScriptReference/RenderSettings-customReflection.html
            RenderSettings.defaultReflectionMode = DefaultReflectionMode.Custom;
            RenderSettings.customReflection = reflectionMap;
        }
        else
        {
            RenderSettings.defaultReflectionMode = DefaultReflectionMode.Skybox;
        }
        RenderSettings.reflectionIntensity = reflectionIntensity;
    }
}
