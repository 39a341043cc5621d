// Stand-in for the Facebook SDK for Unity (Facebook.Unity): log-in with a stand-in access token and Graph "/me" answered from a stand-in profile.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    // The Facebook user the stand-in logs in as. Birthday as Facebook gives it: MM/DD/YYYY.
    public class FacebookProfile
    {
        public string id = "100000000000001";
        public string name = "Test Testesen";
        public string birthday = "05/17/1990";
        public string gender = "female";
    }

    public static class FB
    {
        // No app id is set, as in the game's settings.
        public static string AppId { get; set; }

        // Hosts and tests may replace or change it before a log-in.
        public static FacebookProfile Profile = new FacebookProfile();

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        // The player accepts: the token grants every permission asked for.
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            // Unlike the SDK, no log-in dialog appears: the token is made at once from Profile.id
            // and the asked permissions, or public_profile when none are given, and the callback
            // runs within this call.
            AccessToken token = new AccessToken("fb-token-" + Profile.id, Profile.id, permissions ?? new List<string> { "public_profile" });
            AccessToken.CurrentAccessToken = token;
            if (callback != null) callback(new LoginResult(token));
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        // Answers "/me?fields=a,b" with the id and the asked fields of the profile.
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            GraphResult result;
            // Unlike the SDK, which sends any Graph path to Facebook, only GET "/me" is answered,
            // and fields other than name, birthday and gender are dropped, so
            // "/me?fields=name,email" gives id and name.
            string[] parts = (query ?? "").Split(new[] { '?' }, 2);
            if (!IsLoggedIn)
            {
                result = new GraphResult(null, "Not logged in");
            }
            else if (method != HttpMethod.GET || parts[0].Trim('/') != "me")
            {
                result = new GraphResult(null, "Unsupported request " + method + " " + query);
            }
            else
            {
                List<string> fields = new List<string>();
                if (parts.Length > 1)
                {
                    foreach (string pair in parts[1].Split('&'))
                    {
                        if (pair.StartsWith("fields=")) fields.AddRange(pair.Substring(7).Split(','));
                    }
                }

                Dictionary<string, object> answer = new Dictionary<string, object> { { "id", Profile.id } };
                foreach (string field in fields)
                {
                    string value = field == "name" ? Profile.name : field == "birthday" ? Profile.birthday : field == "gender" ? Profile.gender : null;
                    if (value != null) answer[field] = value;
                }
                result = new GraphResult(answer, null);
            }
            // A Graph request goes over the network: the answer comes in a later frame, as the SDK's does.
            if (callback != null) GraphRunner.Later(() => callback(result));
        }
    }

    internal class GraphRunner : UnityEngine.MonoBehaviour
    {
        private static GraphRunner instance;

        internal static void Later(Action answer)
        {
            if (instance == null)
            {
                var runner = new UnityEngine.GameObject("Facebook");
                DontDestroyOnLoad(runner);
                instance = runner.AddComponent<GraphRunner>();
            }
            instance.StartCoroutine(Answer(answer));
        }

        private static System.Collections.IEnumerator Answer(Action answer)
        {
            yield return null;
            answer();
        }
    }

    public class AccessToken
    {
        public AccessToken(string tokenString, string userId, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            Permissions = permissions.ToList();
        }

        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }
    }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    internal class LoginResult : ILoginResult
    {
        public LoginResult(AccessToken token)
        {
            AccessToken = token;
            ResultDictionary = new Dictionary<string, object> { { "user_id", token.UserId }, { "access_token", token.TokenString } };
        }

        public AccessToken AccessToken { get; private set; }
        /// <summary>
        /// The player never cancels or fails here, unlike the SDK's log-in, which can end cancelled
        /// or with an error.
        /// </summary>
        public string Error => null;
        public bool Cancelled => false;
        public IDictionary<string, object> ResultDictionary { get; private set; }

        public override string ToString()
        {
            return "LoginResult user " + AccessToken.UserId + ", permissions " + string.Join(",", AccessToken.Permissions);
        }
    }

    internal class GraphResult : IGraphResult
    {
        public GraphResult(IDictionary<string, object> answer, string error)
        {
            ResultDictionary = answer ?? new Dictionary<string, object>();
            Error = error;
        }

        public string Error { get; private set; }
        public bool Cancelled => false;
        public IDictionary<string, object> ResultDictionary { get; private set; }

        public override string ToString()
        {
            return Error ?? "GraphResult " + string.Join(",", ResultDictionary.Select(p => p.Key + "=" + p.Value));
        }
    }
}
