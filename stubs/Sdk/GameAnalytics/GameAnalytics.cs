// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK.GameAnalytics): start-up only; the SDK's enums are in the game's GameAnalyticsSDK folder.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static bool Initialized { get; private set; }

        public static void Initialize()
        {
            if (Initialized) return;
            Initialized = true;
            Debug.Log("GameAnalytics initialized");
        }
    }
}
