// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK.GameAnalytics). Not the SDK's code: no
// analytics server here, each event is logged.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Start, Complete, Fail }

    public static class GameAnalytics
    {
        public static void NewProgressionEvent(GAProgressionStatus status, string progression01) => Debug.Log("[GameAnalytics] " + status + " " + progression01);
        public static void NewProgressionEvent(GAProgressionStatus status, string progression01, int score) => Debug.Log("[GameAnalytics] " + status + " " + progression01 + " " + score);
    }
}
