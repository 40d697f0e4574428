// Stand-in for the IronSource ads SDK (IronSource.Agent, IronSourceEvents, IronSourceError,
// banner size and position). Not the SDK's code. There is no ad network here: no interstitial and
// no rewarded video is ever available, and a banner is only recorded. Only a test's own call
// (SetRewardedVideoAvailable, SetInterstitialReady) makes an ad ready; a show then raises the
// events a watched ad raises (rewarded then closed; closed), otherwise a show raises show-failed.
using System;
using UnityEngine;

public class IronSource
{
    public static IronSource Agent { get; } = new IronSource();

    bool videoAvailable;
    bool interstitialReady;
    public bool BannerShown { get; private set; }

    public bool isRewardedVideoAvailable() => videoAvailable;
    public bool isInterstitialReady() => interstitialReady;

    public void showRewardedVideo()
    {
        Debug.Log("[IronSource] showRewardedVideo");
        if (!videoAvailable)
        {
            IronSourceEvents.onRewardedVideoAdShowFailedEvent?.Invoke(new IronSourceError(509, "No ads to show"));
            return;
        }
        SetRewardedVideoAvailable(false);
        IronSourceEvents.onRewardedVideoAdRewardedEvent?.Invoke(new IronSourcePlacement());
        IronSourceEvents.onRewardedVideoAdClosedEvent?.Invoke();
    }

    public void showInterstitial()
    {
        Debug.Log("[IronSource] showInterstitial");
        if (!interstitialReady)
        {
            IronSourceEvents.onInterstitialAdShowFailedEvent?.Invoke(new IronSourceError(509, "No ads to show"));
            return;
        }
        interstitialReady = false;
        IronSourceEvents.onInterstitialAdClosedEvent?.Invoke();
    }

    public void loadInterstitial() => Debug.Log("[IronSource] loadInterstitial");
    public void loadBanner(IronSourceBannerSize size, IronSourceBannerPosition position) { BannerShown = true; Debug.Log("[IronSource] loadBanner " + size.Description + " " + position); }
    public void destroyBanner() { BannerShown = false; Debug.Log("[IronSource] destroyBanner"); }
    public void onApplicationPause(bool isPaused) { }

    /// <summary>Stand-in only, for a test's own call: a rewarded video becomes (un)available.</summary>
    public void SetRewardedVideoAvailable(bool available)
    {
        if (available == videoAvailable) return;
        videoAvailable = available;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent?.Invoke(available);
    }

    /// <summary>Stand-in only, for a test's own call: an interstitial is (not) ready.</summary>
    public void SetInterstitialReady(bool ready) => interstitialReady = ready;

    /// <summary>Stand-in only: back to no ads and no banner, as on a new start.</summary>
    public void Reset() { videoAvailable = false; interstitialReady = false; BannerShown = false; }
}

public static class IronSourceEvents
{
    public static Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static Action onRewardedVideoAdClosedEvent;
    public static Action<IronSourceError> onRewardedVideoAdShowFailedEvent;
    public static Action onInterstitialAdClosedEvent;
    public static Action<IronSourceError> onInterstitialAdShowFailedEvent;
}

public class IronSourceError
{
    public IronSourceError(int errorCode, string errorDescription) => Debug.Log("[IronSource] error " + errorCode + ": " + errorDescription);
}

public class IronSourcePlacement { }

public class IronSourceBannerSize
{
    public static readonly IronSourceBannerSize BANNER = new IronSourceBannerSize("BANNER");
    public string Description { get; }
    IronSourceBannerSize(string description) { Description = description; }
}

public enum IronSourceBannerPosition { BOTTOM = 2 }
