/// <summary>
/// what a reward video is shown for
/// </summary>
public enum RewardAdsType
{
    Revive,
    Crystal
}
