// Stand-in for the Facebook SDK (Facebook.Unity.FB). Not the SDK's code: no network here, each
// call is logged and Init completes at once.
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete)
        {
            Debug.Log("[FB] Init");
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() => Debug.Log("[FB] ActivateApp");

        public static class Mobile
        {
            public static void SetAutoLogAppEventsEnabled(bool enabled) => Debug.Log("[FB] SetAutoLogAppEventsEnabled " + enabled);
        }
    }
}
