using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands the ad SDK's rewarded-video events on to every registered listener. The reward and the
/// close can come in either order, so each passes on whether the other has already happened.
/// </summary>
public class RewardVideoAdapter : MonoBehaviour
{
    internal List<MyVideoRewardListener> rewardListeners = new List<MyVideoRewardListener>();

    bool rewarded;
    bool closed;

    void Awake()
    {
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += OnAvailabilityChanged;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += OnRewarded;
        IronSourceEvents.onRewardedVideoAdClosedEvent += OnClosed;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent += OnShowFailed;
    }

    void OnDestroy()
    {
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent -= OnAvailabilityChanged;
        IronSourceEvents.onRewardedVideoAdRewardedEvent -= OnRewarded;
        IronSourceEvents.onRewardedVideoAdClosedEvent -= OnClosed;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent -= OnShowFailed;
    }

    /// <summary>Clears both flags before a new video is shown.</summary>
    internal void ResetState()
    {
        rewarded = false;
        closed = false;
    }

    void OnAvailabilityChanged(bool available)
    {
        foreach (MyVideoRewardListener listener in rewardListeners.ToArray())
            listener.OnAvailabilityChanged(available);
    }

    void OnRewarded(IronSourcePlacement placement)
    {
        rewarded = true;
        foreach (MyVideoRewardListener listener in rewardListeners.ToArray())
            listener.OnVideoAdRewarded(closed);
    }

    void OnClosed()
    {
        closed = true;
        foreach (MyVideoRewardListener listener in rewardListeners.ToArray())
            listener.OnVideoClosed(rewarded);
    }

    void OnShowFailed(IronSourceError error)
    {
        foreach (MyVideoRewardListener listener in rewardListeners.ToArray())
            listener.OnVideoAdFailed();
    }
}
