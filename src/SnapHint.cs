/*
 * Marks one place where a candidate component could dock. Pointer enter and exit swap the hint to
 * a translucent highlight material and report the hover to SnapManager, which switches between the
 * dragged item and this hint's preview. A click docks the preview's original component onto
 * parentComponent. SnapManager.CreateSnapHint fills in the dock ids, preview and parent.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Zenderia.Configurator;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class SnapHint : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
	[System.NonSerialized]
	public int childDockId;
	[System.NonSerialized]
	public int parentDockId;
	[System.NonSerialized]
	public ComponentView parentComponent;
	// preview instance of the candidate component
	[System.NonSerialized]
	public PreviewComponent preview;
	/// <summary>
	/// Static, so every hint shares them: the first hint hovered supplies originalMaterial, and its
	/// clone becomes the highlight for all hints after it.
	/// </summary>
	private static Material originalMaterial;
	private static Material overMaterial;


    public virtual void Snap(bool instant)
    {
		// The hint's world position is converted into parentComponent's local space before it is
		// passed on as the dock position.
		ConfiguratorInterface.DockTargetToHint(preview.originalComponent, parentComponent,
			childDockId, parentDockId, instant, parentComponent.transform.InverseTransformPoint(transform.position));
    }

	public ISnapable GetPreview()
	{
		return preview.previewComponent;
	}

    public void OnPointerEnter(PointerEventData eventData)
	{
		Renderer renderer = GetComponent<Renderer>();
		if (originalMaterial == null)
		{
			originalMaterial = renderer.sharedMaterial;
			overMaterial = Object.Instantiate(originalMaterial);
			// The clone sits one step earlier in the render queue than the material it was copied
			// from.
			overMaterial.renderQueue -= 1;
			Color overMatColor = originalMaterial.color;
			overMatColor.a = 0.45f;
			overMaterial.color = overMatColor;
		}
		// Assigning .material, not .sharedMaterial, changes only this renderer.
		renderer.material = overMaterial;
		SnapManager.OnPointerOverSnapHint(this);
	}

    public void OnPointerExit(PointerEventData eventData)
	{
		// Without this check, leaving a hint before any hint was ever hovered would assign a null
		// material.
		if (originalMaterial != null)
		{
			Renderer renderer = GetComponent<Renderer>();
			renderer.material = originalMaterial;
		}
		SnapManager.OnPointerOutSnapHint(this);
	}

    public void OnPointerClick(PointerEventData eventData)
    {
        Snap(false);
    }
}
