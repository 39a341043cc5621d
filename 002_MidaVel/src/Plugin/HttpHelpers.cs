/*
 * Sends JSON GET, POST and PUT requests as Unity coroutines and reduces every outcome to one
 * callback that takes a success flag, the HTTP status code and a text body. Each public coroutine
 * builds a UnityWebRequest and adds the bearer token from IdentityBackend.Instance, unless none is
 * set or the caller opts out. It then yields to ProcessWebRequest, which sends the request and
 * picks the callback arguments. Nothing is sent until the returned enumerator is run as a
 * coroutine.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine.Networking;

namespace MidaVel.Plugin
{
    public static class HttpHelpers
    {
        /// <summary>
        /// Only status 200 counts as success, so 201 or 204 go to the failure branch. A network
        /// error reports its error text along with whatever response code is set.
        /// </summary>
        private static IEnumerator ProcessWebRequest(UnityWebRequest www, HttpCallback callback)
        {
            yield return www.SendWebRequest();
            if (www.isNetworkError)
            {
                callback.Invoke(false, www.responseCode, "ERROR: " + www.error);
            }
            else if (www.responseCode != 200)
            {
                string errMessage = "ERROR: HTTP=" + www.responseCode;
                if (www.downloadedBytes > 0)
                {
                    // A body sent by the server, such as a JSON error on a 400, replaces the
                    // generic "ERROR: HTTP=400" text.
                    errMessage = Encoding.UTF8.GetString(www.downloadHandler.data);
                }
                callback.Invoke(false, www.responseCode, errMessage);
            }
            else
            {
                callback.Invoke(true, www.responseCode, Encoding.UTF8.GetString(www.downloadHandler.data));
            }
            www.Dispose();
        }
        public static IEnumerator PostCo(string url, string jsonStr, HttpCallback callback, bool doNotUseToken = false)
        {
            var postBody = Encoding.UTF8.GetBytes(jsonStr);
            // Put supplies an upload handler for the raw byte body, and the method is then
            // switched to POST.
            UnityWebRequest www = UnityWebRequest.Put(url, postBody);
            www.method = "POST";
            www.SetRequestHeader("Content-Type", "application/json");
            // The token is read when the coroutine first runs, not when PostCo is called.
            if (IdentityBackend.Instance.UserToken != null && !doNotUseToken)
            {
                PVLog.Log("Auth header set.");
                www.SetRequestHeader("Authorization", "Bearer " + IdentityBackend.Instance.UserToken.ToString());
            }
            yield return ProcessWebRequest(www, callback);
        }

        public static IEnumerator PutCo(string url, string jsonStr, HttpCallback callback, bool doNotUseToken = false)
        {
            var postBody = Encoding.UTF8.GetBytes(jsonStr);
            UnityWebRequest www = UnityWebRequest.Put(url, postBody);
            www.SetRequestHeader("Content-Type", "application/json");
            if (IdentityBackend.Instance.UserToken != null && !doNotUseToken)
            {
                www.SetRequestHeader("Authorization", "Bearer " + IdentityBackend.Instance.UserToken.ToString());
            }
            yield return ProcessWebRequest(www, callback);
        }

        public static IEnumerator GetCo(string url, HttpCallback callback, bool doNotUseToken = false)
        {
            UnityWebRequest www = UnityWebRequest.Get(url);
            if (IdentityBackend.Instance.UserToken != null && !doNotUseToken)
            {
                www.SetRequestHeader("Authorization", "Bearer " + IdentityBackend.Instance.UserToken.ToString());
            }
            yield return ProcessWebRequest(www, callback);
        }

        public static void LogResponseError(string message, bool success, long responseCode, string data)
        {
            if (!success)
            {
                PVLog.LogError(message + " did not succeed. Code: " + responseCode + ". Data: " + data);
            }
        }
    }
}
