/*
 * Sends a JSON ticket body to the configured URL in a coroutine on this component and reports the
 * outcome through a callback. Init must run first, because until then the URL is empty.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using System.Collections.Generic;
using LitJson;

namespace MidaVel.Plugin.ZenDesk
{
public class ZenDeskHTTP : MonoBehaviour
{
    string zenDeskTicketUrl = string.Empty;

    public void Init(string ZendeskTicketUrl)
    {
        zenDeskTicketUrl = ZendeskTicketUrl;
    }
    public void Send(string jsonTicket, string token, ZenDeskController.HTTPCallback callback)
    {
        StartCoroutine(SendCo(jsonTicket, token, callback));
    }

    /// <summary>
    /// Base64 of the UTF-8 email, sent as Basic authorization; e.g. "a@b" becomes "YUBi".
    /// </summary>
    public string BuildToken(string email)
    {
        byte[] bytesToEncode = System.Text.Encoding.UTF8.GetBytes(email);
        string encodedText = Convert.ToBase64String(bytesToEncode);

        return encodedText;
    }

    IEnumerator SendCo(string ticket, string token, ZenDeskController.HTTPCallback callback)
    {
        yield return HTTPPutCo(zenDeskTicketUrl, ticket, callback, "POST", token);
    }

    IEnumerator HTTPPutCo(string url, string jsonStr, ZenDeskController.HTTPCallback callback, string method = "", string token = "")
    {
        byte[] postBody = System.Text.Encoding.UTF8.GetBytes(jsonStr);
        // Put sets up the upload body, and the method is then replaced, so SendCo's call actually
        // issues a POST.
        var www = UnityWebRequest.Put(url, postBody);
        if (!string.IsNullOrEmpty(method))
        {
            www.method = method;
        }
        www.SetRequestHeader("Content-Type", "application/json");
        if (!string.IsNullOrEmpty(token))
        {
            www.SetRequestHeader("Authorization", "Basic " + token);
        }
        yield return www.SendWebRequest();
        // Only network failures land here; HTTP error statuses fall through to the status check
        // below.
        if (www.isNetworkError)
        {
            Debug.LogError("HTTPPostCo error: " + www.error);
            callback(false, www.responseCode, "ERROR: " + www.error);
        }
        else
        {
            // Only 201 counts as success; any other status, including other 2xx codes, reports
            // failure with the response body in the message.
            if (www.responseCode != 201)
            {
                callback(false, www.responseCode, "ERROR: HTTP=" + www.responseCode + ". Data: " + System.Text.Encoding.UTF8.GetString(www.downloadHandler.data));
            }
            else
            {
                callback(true, www.responseCode, System.Text.Encoding.UTF8.GetString(www.downloadHandler.data));
            }
        }
        // The request is disposed on every path after the callback has run.
        www.Dispose();
    }
}
}
