using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// manager for game state and points
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Static, so it outlives scene loads until SetLevelManager replaces it. Every member below
    /// forwards to it and throws NullReferenceException if it was never set.
    /// </summary>
    static GameManager instance;
    static ILevelManager levelManager;

    /// <summary>
    /// get the static instance
    /// </summary>
    public static GameManager Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// set instance
    /// </summary>
    public void Awake() {
        instance = this;
    }
    
    /// <summary>
    /// back to the main menu on escape
    /// </summary>
    void Update() {
        // Loads by name, so a scene called "Main Menu" must be in the build.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            //load play scene
            SceneManager.LoadScene("Main Menu");
        }
    }


    /// <summary>
    /// set the level manager
    /// </summary>
    /// <param name="manager"></param>
    public static void SetLevelManager(ILevelManager manager) {
        levelManager = manager;
    }

    /// <summary>
    /// game state
    /// </summary>
    public GameState State
    {
        // State is not stored here. Reads and writes go straight to the level manager.
        get { return levelManager.State; }
        set { levelManager.State = value; }
    }

    /// <summary>
    /// called when player got a crown
    /// </summary>
    /// <param name="index"></param>
    public void CollectCrown(int index)
    {
        levelManager.CollectCrown(index);
    }

    /// <summary>
    /// called when player got a diamond
    /// </summary>
    public void CollectDiamond()
    {
        levelManager.CollectDiamond();
    }

    /// <summary>
    /// called when player failed
    /// </summary>
    public void GameOver()
    {
        levelManager.GameOver();
    }

    /// <summary>
    /// called when player won
    /// </summary>
    public void GameWin()
    {
        levelManager.GameWin();
    }

    /// <summary>
    /// true if the gameobject is the destination
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public bool IsDestination(GameObject obj)
    {
        return levelManager.IsDestination(obj);
    }

    /// <summary>
    /// true if the gameobject is a collection object
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public bool IsCollectionObject(GameObject obj)
    {
        return levelManager.IsCollectionObject(obj);
    }

    /// <summary>
    /// true if the gameobject is a wrong step
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public bool IsWrongStep(GameObject obj)
    {
        return levelManager.IsWrongStep(obj);
    }

    /// <summary>
    /// called when player moved to a new step
    /// </summary>
    /// <param name="obj"></param>
    public void ChangeSteps(GameObject obj)
    {
        levelManager.ChangeSteps(obj);
    }
}
