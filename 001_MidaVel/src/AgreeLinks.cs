/*
 * Forwards each new first touch that lands on a link in the label to the LinkWebview at that
 * link's index.
 */
using TMPro;
using UnityEngine;

public class AgreeLinks : MonoBehaviour
{
    public TextMeshProUGUI textMesh;
    public LinkWebview[] links;
    public bool inOverlay;

    void Update()
    {
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                OnTouched(Input.GetTouch(0).position);
            }
        }
    }

    private void OnTouched(Vector2 position)
    {
        int linkIndex = -1;

        // Overlay canvases take no camera; other canvases need the main camera to map the touch.
        if (inOverlay)
        {
            linkIndex = TMP_TextUtilities.FindIntersectingLink(textMesh, (Vector3)position, null);
        }
        else
        {
            linkIndex = TMP_TextUtilities.FindIntersectingLink(textMesh, (Vector3)position, Camera.main);
        }

        if (linkIndex != -1)
        {
            // links must line up with the text's links by order.
            links[linkIndex].OnClick();
        }
    }
}
