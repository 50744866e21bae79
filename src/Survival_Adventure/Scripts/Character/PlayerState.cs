/// <summary>
/// state of the player: Nothing until it stands on the first step
/// </summary>
public enum PlayerState
{
    Nothing,
    Idle,
    Press,
    Jump
}
