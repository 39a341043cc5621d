/*
 * One link of a text (AgreeLinks calls OnClick for the link touched): opens its url in the web view
 * popup.
 */
using MidaVel.PopupMediator;
using UnityEngine;

public class LinkWebview : MonoBehaviour
{
    public string url;

    public void OnClick()
    {
        PopupUtility.OpenPopup(PopupNames.WebViewPopup, new WebViewPopupVO { Url = url });
    }
}
