/*
 * Fetches leaderboard scores for a level and a list of friend ids by posting JSON to the game
 * backend. It hands the results to a callback, highest score first. The endpoint URL is built once
 * from settings and cached in a static field.
 */
using System.Collections;
using System.Linq;
using MidaVel.Plugin;
using MidaVel.Plugin.Backend;
using LitJson;
using UnityEngine;

[System.Serializable]
public class FBFriendData
{
    public string id;
    public string first_name;
}

public static class LeaderboardProxy
{
    private static string _leaderboardUrl = null;
    private const string LEADERBOARD_URL = "app/leaderboard";

    private static string LeaderboardUrl
    {
        get
        {
            if (_leaderboardUrl == null)
            {
                // Built on first read only, so a later change to the base URL is not picked up.
                _leaderboardUrl = PVSettings.Instance.GameBackendBaseURL + LEADERBOARD_URL;
            }
            return _leaderboardUrl;
        }
    }
    
    public struct Score
    {
        public string score;
        public string facebookID;
    }

    public struct ScoreRequest
    {
        public string levelId;
        public string[] facebookIds;
    }

    public struct ScoreResult
    {
        public string levelId;
        public Score[] scores;
    }
    
    public static IEnumerator GetScores(int levelKey, string[] friends, System.Action<Score[]> callback, System.Action onFail = null)
    {
        ScoreRequest request = new ScoreRequest { levelId = levelKey.ToString(), facebookIds = friends };
        var json = JsonMapper.ToJson(request);
        Debug.Log($"Leaderboard, sent data: {json}");
        yield return HttpHelpers.PostCo(LeaderboardUrl, json, (bool success, long response, string data) =>
        {
            if (success)
            {
                // Starts empty so the callback still gets an array when the reply has no scores or
                // cannot be parsed.
                Score[] retVal = new Score[]{};
                try
                {
                    var returnData = JsonMapper.ToObject<ScoreResult>(data);
                    if (returnData.scores != null)
                    {
                        // Scores arrive as strings and are parsed as integers for the order, so
                        // 95, 300, 120 becomes 300, 120, 95. A non-numeric score throws here and
                        // leaves the array empty.
                        retVal = returnData.scores.OrderByDescending(s => System.Convert.ToInt32(s.score)).ToArray();
                    }
                }
                catch (System.Exception e)
                {
                    Debug.LogWarning($"Could not parse return result from the leaderboard: {data}. {e.Message}");
                }
                if (callback != null)
                    callback(retVal);
            }
            else
            {
                // On failure only onFail runs; callback is not called.
                Debug.Log("Failed!");
                if (onFail != null)
                    onFail();
            }
        });
    }
}
