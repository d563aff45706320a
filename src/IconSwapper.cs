/*
 * Replaces the attached Image's sprite with the serialized low-resolution sprite once at start,
 * but only when MainController.guiScale is below 2.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof(Image))]
public class IconSwapper : MonoBehaviour {

    [SerializeField]
    private Sprite lowresImage;

	// Use this for initialization
	private void Start () {
        if(Zenderia.MainController.guiScale < 2){
            Image img = GetComponent<Image>();
            img.sprite = lowresImage;
        }
	}
}
