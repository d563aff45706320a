/*
 * Holds inspector-assigned references to an AR video component, a reflection material and two raw
 * images; it declares no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR.iOS;

public class ARKitReflection : MonoBehaviour {

	[SerializeField]
	private UnityARVideo _arVideo;

	[SerializeField]
	private Material _reflectionMaterial;

    [SerializeField]
    private RawImage imageY;

    [SerializeField]
    private RawImage imageCbCr;
}
