/*
 * Turns a sprite toward the main camera every frame and scales it by distance, so it keeps a
 * roughly constant on-screen size. Enabling or disabling the component switches its renderer.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(SpriteRenderer))]
public class SpecialPointSprite : MonoBehaviour 
{
	/// <summary>
	/// Shared by every instance; the first Awake that finds a main camera sets it.
	/// </summary>
	protected static Transform mainCameraTransform = null;
	
	public bool visible { 
		get { return gameObject.activeSelf && (GetComponent<Renderer>() == null || GetComponent<Renderer>().enabled); }
		set { enabled = value; } 
	}
	
	void Awake()
	{
		if (mainCameraTransform == null && MainCamera.exists)
		{
			mainCameraTransform = MainCamera.Instance.transform;
		}
	}

	void Update () 
	{
		if (mainCameraTransform != null)
		{
			// Scale grows with distance: at 10 units the scale is 10 × 0.06 = 0.6.
			transform.LookAt(mainCameraTransform);
			// keep the sprite at the same distance to the camera, like billboards:
			transform.localScale = (mainCameraTransform.position - transform.position).magnitude * 0.06f * Vector3.one;
		}
	}

	void OnEnable()
	{
		GetComponent<Renderer>().enabled = true;
	}

	void OnDisable()
	{
		GetComponent<Renderer>().enabled = false;
	}
}
