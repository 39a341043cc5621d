/*
 * Builds a JSON body from a promo code and the fixed application id, sends JSON by authorized HTTP
 * PUT in a coroutine, and reports success, status code and response text through a callback. A
 * separate coroutine waits some seconds, then dispatches a "ForceSync" notification. Both entry
 * points start coroutines, so the component must sit on an active GameObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using MidaVel.Plugin.Backend;
using LitJson;
using MidaVel.Plugin;
using System.Text;

public class PromoCodeBackend :MonoBehaviour
{

    public const int APPLICATION_ID = 5;

    /// <summary>
    /// For code "ABC" the result is {"code":"ABC","application_id":5}.
    /// </summary>
    public string GenerateDataJson(string promoCode)
    {
        PromoCodeData data = new PromoCodeData {
            code = promoCode,
            application_id = APPLICATION_ID
        };
        return JsonMapper.ToJson(data);
    }

    public void ForceSyncDelayed(int delay)
    {
        StartCoroutine(ForceSyncDelayedCo(delay));
    }

    public void PutJSON(string url, string JsonStr, Action<bool, long, string> callback)
    {
        StartCoroutine(PUTJsonStr(url, JsonStr, callback));
    }

    IEnumerator ForceSyncDelayedCo(int delay)
    {
        // WaitForSeconds counts scaled game time, so changing Time.timeScale stretches or pauses
        // the delay.
        yield return new WaitForSeconds(delay);
        
        Notifications.Instance.Dispatch("ForceSync", true);
    }

    IEnumerator PUTJsonStr(string url, string jsonStr, Action<bool, long, string> callback)
    {
        byte[] postBody = Encoding.UTF8.GetBytes(jsonStr);
        UnityWebRequest www = UnityWebRequest.Put(url, postBody);
        www.timeout = PVSettings.NetworkTimeout;
        www.SetRequestHeader("Content-Type", "application/json");

        // The bearer header is added only when the stored user token is valid; otherwise the
        // request goes out without authorization.
        if (IdentityBackend.Instance.UserToken.IsValid())
        {
            www.SetRequestHeader("Authorization", "Bearer " + IdentityBackend.Instance.UserToken);
        }

        yield return www.SendWebRequest();

        if (www.isDone)
        {
            if (www.isNetworkError)
            {
                callback(false, www.responseCode, "ERROR: " + www.error);
            }
            else if (www.responseCode != 200)
            {
                string responseStr = "ERROR: HTTP=" + www.responseCode;
                if (www.downloadedBytes > 0)
                {
                    responseStr = Encoding.UTF8.GetString(www.downloadHandler.data);
                }
                callback(false, www.responseCode, responseStr);
            }
            else
            {
                callback(true, www.responseCode, Encoding.UTF8.GetString(www.downloadHandler.data));
            }
        }
        www.Dispose();
    }
}

public class PromoCodeData
{
    public string code;
    public int application_id;
}
