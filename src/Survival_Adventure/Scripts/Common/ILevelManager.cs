using UnityEngine;

/// <summary>
/// what the game manager asks of a level manager
/// </summary>
public interface ILevelManager
{
    /// <summary>
    /// game state
    /// </summary>
    GameState State { get; set; }

    void CollectCrown(int checkpointIndex);

    void CollectDiamond();

    void GameOver();

    void GameWin();

    bool IsDestination(GameObject obj);

    bool IsCollectionObject(GameObject obj);

    bool IsWrongStep(GameObject obj);

    void ChangeSteps(GameObject obj);
}
