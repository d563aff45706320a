/*
 * Fades one material slot of a renderer down to minAlpha and back to solid by swapping in a copy
 * of the material set to the Standard shader's Fade mode. Setup copies the shared material at
 * materialIndex and records its color. FadeOut runs Setup if needed, puts the copy on the renderer
 * and starts a countdown of fadeOutTime. FadeIn starts from the current alpha toward 1 over
 * fadeInTime. Update moves the alpha each frame as time counts down, and once a fade-in ends the
 * original material goes back on the renderer.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class Fader : SimpleFader
{
    protected const float minAlpha = 0.3f;
    private Color originalColor = Color.white;
    private bool hasAlphaProperty = false;
    private Material originalMaterial;

    protected Color fadeColor;

    protected override void Update()
    {
        if (fading)
        {
            time -= Time.deltaTime;
            // The last frame can stop short of endValue, so a finished fade-out sets it exactly. A
            // finished fade-in swaps the original material back instead.
            if (time <= 0)
            {
                fading = false;
                if (!fadedOut)
                {
                    OnFadeToSolidComplete();
                }
                else
                {
                    if (hasAlphaProperty)
                    {
                        materialAlpha = endValue;
                    }
                    else
                    {
                        fadeColor.a = endValue;
                        material.SetColor(MaterialUtils.colorPropId, fadeColor);
                    }
                }
            }
            else
            {
                // Linear from startValue at the full duration to endValue at zero, e.g. fading out
                // from 1 to 0.3 over 0.5 s with 0.25 s left gives 0.3 + 0.5 * 0.7 = 0.65.
                float val = endValue + time / (fadedOut ? fadeOutTime : fadeInTime) * (startValue - endValue);
                if (hasAlphaProperty)
                {
                    materialAlpha = val;
                }
                else
                {
                    fadeColor.a = val;
                    material.SetColor(MaterialUtils.colorPropId, fadeColor);
                }
            }
        }
    }

    public override void Reset()
    {
        // The copy was created in Setup and belongs to this fader. It is destroyed and nulled so
        // that fades skip the material until Setup makes a new copy.
        Destroy(material);
        material = null;
        base.Reset();
    }

    public override void Setup()
    {
        fadedOut = false;

        // If this slot is empty, no copy is made. FadeOut still marks the object faded out but
        // starts no fade.
        originalMaterial = GetComponent<Renderer>().sharedMaterials[materialIndex];
        if (originalMaterial != null)
        {
            // Create a copy for fading
            material = new Material(originalMaterial);
            MaterialUtils.SetStandardShaderMode(material, MaterialUtils.StandardShaderMode.Fade);

            // For zenderia color materials, we need to modify the _Color property, not the alpha channel, because
            // of diffuse and specular colors :/
            if (material.HasProperty(MaterialUtils.colorPropId))
            {
                // Without a color property, originalColor stays white, so a fade-out starts from
                // alpha 1.
                originalColor = material.color;
            }
        }

        initialized = true;
    }

    public override void FadeOut()
    {
        if (!initialized)
        {
            Setup();
        }

        if (fadedOut)
            return;

        fadedOut = true;

        if (material != null)
        {
            // Set up the fade material
            Material[] sharedMaterials = GetComponent<Renderer>().sharedMaterials;
            // Only the slot at materialIndex is replaced; the other slots keep their shared
            // materials.
            sharedMaterials[materialIndex] = material;
            GetComponent<Renderer>().materials = sharedMaterials;

            // Start the fader
            fadeColor = originalColor;
            startValue = fadeColor.a;
            endValue = minAlpha;
            time = fadeOutTime;
            fading = true;
        }
    }

    public override void FadeIn()
    {
        // FadeIn does nothing before a FadeOut has run, and unlike FadeOut it never calls Setup.
        if (!initialized)
            return;

        if (!fadedOut)
            return;

        fadedOut = false;

        if (material != null)
        {
            if (hasAlphaProperty)
            {
                // Fade to full alpha
                startValue = materialAlpha;
            }
            else
            {
                // Fade back to solid by fading alpha in the color property
                fadeColor = material.GetColor(MaterialUtils.colorPropId);
                startValue = fadeColor.a;
            }

            endValue = 1f;
            time = fadeInTime;

            fading = true;
        }
    }

    protected override void OnFadeToSolidComplete()
    {
        Material[] sharedMaterials = GetComponent<Renderer>().sharedMaterials;
        // The copy is not destroyed here, so the next FadeOut reuses it.
        sharedMaterials[materialIndex] = originalMaterial;
        GetComponent<Renderer>().materials = sharedMaterials;
    }
}
