/*
 * Shows a message on a UI panel and moves the panel between the centre of its parent and a spot
 * anchored to the parent's right edge, and can open the panel's stored link.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUp : MonoBehaviour {

    public string infoLink;

    [SerializeField]
    private Text messageText;

    public void SetMessage(string message)
    {
        this.messageText.text = message;
    }

    public void Dismiss()
    {
        RectTransform rectTransform = this.transform as RectTransform;
        // Both anchors sit on the right edge's midpoint, so this 210 offset is measured from that
        // edge.
        rectTransform.anchoredPosition = new Vector2(210, 0);
        rectTransform.anchorMin = new Vector2(1, 0.5f);
        rectTransform.anchorMax = new Vector2(1, 0.5f);
    }

    public void Reclaim()
    {
        RectTransform rectTransform = this.transform as RectTransform;
        // Centred anchors with zero offset put the panel's pivot back at the parent's centre.
        rectTransform.anchoredPosition = Vector2.zero;
        rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
        rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
    }

    public void OpenInfoLink()
    {
        Application.OpenURL(this.infoLink);
    }
}
