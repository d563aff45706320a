/*
 * Caches shader property IDs and shader names for materials, and switches Standard shader
 * materials between opaque, cutout, fade and transparent rendering. SetStandardShaderMode writes
 * the _Mode value, blend factors, depth write, RenderType tag, keywords and render queue together,
 * and GetStandardShaderMode reads the mode back from the stored _Mode float. The value setters
 * write through the cached IDs without checking that the property exists. The TryGet helpers check
 * HasProperty first and return a fixed fallback when the property is missing.
 */
using UnityEngine;

public class MaterialUtils {
	// Common property IDs
	public static int mainTexPropId = Shader.PropertyToID("_MainTex");
	/// <summary>
	/// Each ID is computed once, when the class is first used, so later SetFloat and GetFloat calls
	/// skip the string-to-ID lookup.
	/// </summary>
	public static int normalTexPropId = Shader.PropertyToID("_BumpMap");

	// Standard Shader property IDs
	public static int modePropId = Shader.PropertyToID("_Mode");
	/// <summary>
	/// The blend factors are stored as floats holding UnityEngine.Rendering.BlendMode values, such
	/// as 0 for Zero, 1 for One, 5 for SrcAlpha and 10 for OneMinusSrcAlpha.
	/// </summary>
	public static int dstBlendPropId = Shader.PropertyToID("_DstBlend");
	public static int srcBlendPropId = Shader.PropertyToID("_SrcBlend");
	public static int zWritePropId = Shader.PropertyToID("_ZWrite");
	public static int glossinessPropId = Shader.PropertyToID("_Glossiness");
	public static int metallicPropId = Shader.PropertyToID("_Metallic");
	public static int specColorPropId = Shader.PropertyToID("_SpecColor");

	// Mobile/Diffuse and Mobile/VertexLit
	public static int alphaPropId = Shader.PropertyToID("_Alpha");
    public static int colorPropId = Shader.PropertyToID("_Color");
    public static int cutoffPropId = Shader.PropertyToID("_Cutoff");
    public static int secondaryColorPropId = Shader.PropertyToID("_SecColor");
    public static int progressPropId = Shader.PropertyToID("_Progress");
    public static int scaleXPropId = Shader.PropertyToID("_ScaleX");
    public static int scaleYPropId = Shader.PropertyToID("_ScaleY");

	/// <summary>
	/// The declaration order gives Opaque 0, Cutout 1, Fade 2 and Transparent 3, matching the _Mode
	/// floats written and read below.
	/// </summary>
	public enum StandardShaderMode { Opaque, Cutout, Fade, Transparent };

	/// <summary>
	/// These hold shader names as strings, not property IDs.
	/// </summary>
	public const string SHADER_STANDARD = "Standard";
	public const string SHADER_STANDARD_SPECULAR = "Standard (Specular setup)";

	public const string SHADER_MOBILE_DIFFUSE = "Mobile/Diffuse";
	public const string SHADER_MOBILE_VERTEX_LIT = "Mobile/VertexLit";
	public const string SHADER_TRANSPARENT_DIFFUSE = "Transparent/Diffuse";

	public const string SHADER_SPECULAR = "Specular";
	public const string SHADER_TRANSPARENT_SPECULAR = "Transparent/Specular";

	/// <summary>
	/// Unlike the fields above, this is kept as a property name string and not converted to an ID.
	/// </summary>
	public const string TEXTURE_OCCLUSION = "_OcclusionTex";

	/// <summary>
	/// The _Mode values 0 to 3 follow the enum order and are what GetStandardShaderMode reads back.
	/// Each case sets every blend, depth write and keyword the mode uses, whatever mode was set before.
	/// </summary>
	public static void SetStandardShaderMode(Material material, StandardShaderMode mode) {
        // Cases are not in enum order, but each case sets the full state, so the order of cases
        // has no effect.
        switch (mode)
        {
            // Cutout draws opaquely with One/Zero blending and depth writes on, and discards
            // pixels through the _ALPHATEST_ON keyword, so no blend keyword stays enabled.
            case StandardShaderMode.Cutout:
                material.SetFloat(modePropId, 1);
                material.SetFloat(srcBlendPropId, 1);
                material.SetFloat(dstBlendPropId, 0);
                material.SetFloat(zWritePropId, 1);
                material.SetOverrideTag("RenderType", "TransparentCutout");
                material.EnableKeyword("_ALPHATEST_ON");
                material.DisableKeyword("_ALPHABLEND_ON");
                material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                // Cutout materials move to the AlphaTest queue, which Unity draws after opaque
                // geometry.
                material.renderQueue = (int)UnityEngine.Rendering.RenderQueue.AlphaTest;
                break;
            case StandardShaderMode.Transparent:
                // Blend values: One (1) and OneMinusSrcAlpha (10), as the colour is premultiplied
                // via _ALPHAPREMULTIPLY_ON. Depth writes are off.
                material.SetFloat(modePropId, 3);
                material.SetFloat(srcBlendPropId, 1);
                material.SetFloat(dstBlendPropId, 10);
                material.SetFloat(zWritePropId, 0);
                material.SetOverrideTag("RenderType", "Transparent");
                material.DisableKeyword("_ALPHATEST_ON");
                material.DisableKeyword("_ALPHABLEND_ON");
                material.EnableKeyword("_ALPHAPREMULTIPLY_ON");
                material.renderQueue = (int)UnityEngine.Rendering.RenderQueue.Transparent;
                break;
            // Fade uses SrcAlpha (5) and OneMinusSrcAlpha (10), an ordinary alpha blend without
            // premultiplication, so _ALPHABLEND_ON is the only keyword enabled here.
            case StandardShaderMode.Fade:
                material.SetFloat(modePropId, 2);                    
                material.SetFloat(srcBlendPropId, 5);
                material.SetFloat(dstBlendPropId, 10);
                material.SetFloat(zWritePropId, 0);
                material.SetOverrideTag("RenderType", "Transparent");
                material.DisableKeyword("_ALPHATEST_ON");
                material.EnableKeyword("_ALPHABLEND_ON");
                material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                material.renderQueue = (int)UnityEngine.Rendering.RenderQueue.Transparent;
                break;
            // Opaque resets every value the other modes change, so switching back from any of them
            // leaves no blend state behind.
            case StandardShaderMode.Opaque:
                material.SetFloat(modePropId, 0);                    
                material.SetFloat(srcBlendPropId, 1);
                material.SetFloat(dstBlendPropId, 0);
                material.SetFloat(zWritePropId, 1);
                // An empty RenderType value removes any override tag set by an earlier mode.
                material.SetOverrideTag("RenderType", string.Empty);
                material.DisableKeyword("_ALPHATEST_ON");
                material.DisableKeyword("_ALPHABLEND_ON");
                material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                // A render queue of -1 makes the material use the queue declared by its shader
                // again.
                material.renderQueue = -1;
                break;
        }
    }

	/// <summary>
	/// Rounds the stored float before matching, so 2.6 gives 3 and returns Transparent. A missing
	/// _Mode property, or any rounded value other than 1, 2 or 3, returns Opaque.
	/// </summary>
	public static StandardShaderMode GetStandardShaderMode(Material material) {
		if(!material.HasProperty(modePropId)) {
			return StandardShaderMode.Opaque;
		}
		float mode = material.GetFloat(modePropId);
		switch(Mathf.RoundToInt(mode)) {
		case 1:
			return StandardShaderMode.Cutout;
		case 3:
			return StandardShaderMode.Transparent;
		case 2:
			return StandardShaderMode.Fade;
		default:
			return StandardShaderMode.Opaque;
		}
	}

	/// <summary>
	/// This and the next three setters write straight through the cached IDs and do no HasProperty
	/// check.
	/// </summary>
	public static void SetStandardShaderSmoothness(Material material, float value) {
		material.SetFloat(glossinessPropId, value);
	}

	public static void SetStandardShaderMetallic(Material material, float value) {
		material.SetFloat(metallicPropId, value);
	}

	public static void SetStandardSpecularShaderSpecColor(Material material, Color value) {
		material.SetColor(specColorPropId, value);
	}

	public static void SetStandardShaderAlphaCutoff(Material material, float value) {
		material.SetFloat(cutoffPropId, value);
	}

	/// <summary>
	/// A missing property gives 0 and false.
	/// </summary>
	public static bool TryGetShaderPropertyFloat(Material material, int propertyId, out float value) {
		// HasProperty is checked first, so a shader without the property never reaches GetFloat.
		if(material.HasProperty(propertyId)) {
			value = material.GetFloat(propertyId);
			return true;
		} 
		value = 0f;
		return false;
	}

	/// <summary>
	/// A missing property gives Color.black and false.
	/// </summary>
	public static bool TryGetShaderPropertyColor(Material material, int propertyId, out Color color) {
		if(material.HasProperty(propertyId)) {
			color = material.GetColor(propertyId);
			return true;
		} 
		color = Color.black;
		return false;
	}

	/// <summary>
	/// A return of true means only that the shader declares the property; the texture it gives can
	/// still be null when none is assigned.
	/// </summary>
	public static bool TryGetShaderPropertyTexture(Material material, int propertyId, out Texture texture) {
		if(material.HasProperty(propertyId)) {
			texture = material.GetTexture(propertyId);
			return true;
		} 
		texture = null;
		return false;
	}


}
