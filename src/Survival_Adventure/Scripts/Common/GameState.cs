/// <summary>
/// state of a level
/// </summary>
public enum GameState
{
    Running,
    WaitForRevive,
    GameOver,
    GameWin
}
