/// <summary>
/// how a reward video ended
/// </summary>
public enum RewardResult
{
    Nothing,
    Finished,
    Closed
}
