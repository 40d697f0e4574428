/// <summary>
/// Receives the rewarded-video events that RewardVideoAdapter hands on.
/// </summary>
public interface MyVideoRewardListener
{
    void OnVideoAdRewarded(bool adClosed);
    void OnVideoClosed(bool rewarded);
    void OnAvailabilityChanged(bool available);
    void OnVideoAdFailed();
}
