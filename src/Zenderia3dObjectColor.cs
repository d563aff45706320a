using UnityEngine;

public class Zenderia3dObjectColor : MonoBehaviour
{
    public Renderer[] colorTargets;

    /// <summary>
    /// An empty target list is filled once from child renderers. Each slot's own material instance
    /// (Renderer.materials copies a shared one once) is tinted: only the RGB values change and the
    /// existing alpha is kept.
    /// </summary>
    public virtual void SetColor(Color color)
    {
        if (colorTargets == null || colorTargets.Length < 1)
        {
            colorTargets = GetComponentsInChildren<Renderer>();
        }
        for(int i = 0; i < colorTargets.Length; i++)
        {
            Material[] materials = new Material[colorTargets[i].materials.Length];
            
            for (int m = 0; m < colorTargets[i].materials.Length; ++m) {
                Material instanceMaterial = colorTargets[i].materials[m];
                
                //apply only the RGB color, preserve alpha
                Color instanceColor = instanceMaterial.color;
                instanceColor.r = color.r;
                instanceColor.g = color.g;
                instanceColor.b = color.b;
                instanceMaterial.color = instanceColor;
                
                materials[m] = instanceMaterial;
            }
            colorTargets[i].materials = materials;
        }
    }
}
