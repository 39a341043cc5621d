/*
 * Sends text to the native share sheet, either a caller-supplied string or the inspector's default
 * message followed by a newline and the configured link.
 */
using MidaVel.Plugin.Backend;
using UnityEngine;

public class ShareHelper : MonoBehaviour
{
    [SerializeField] private string defaultShareMessage;
    [SerializeField] private bool messageIsLocalisationKey;
    
    [SerializeField] private string link; //Not localised because you wouldn't translate a URL

    public void ShareText(string text)
    {
        NativeShare.Share(text);
    }

    public void ShareInvite()
    {
        string message = defaultShareMessage;
        string finalMsg = message + "\n" + link;
        NativeShare.Share(finalMsg);
    }
}
