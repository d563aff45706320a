/*
 * Room shell scaled uniformly by 100 times factor, with occlusion texture tiling at 5 times factor
 * so it keeps pace with size; factor 2 gives scale 200 and tiling 10. Each object render also
 * triggers the main camera's GL post-render.
 */
using UnityEngine;

public class Room : MonoBehaviour {
	public void SetSize(float factor) {
		transform.localScale = Vector3.one * (100f * factor);

        GetComponent<Renderer>().material.SetTextureScale(MaterialUtils.TEXTURE_OCCLUSION, Vector2.one * 5f * factor);
    }

	public void SetActive(bool active) {
		gameObject.SetActive(active);
	}

    void OnRenderObject()
    {
        MainCamera.Instance.glCamera.OnPostRender();
    }
}
