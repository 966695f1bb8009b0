/*
 * Keeps the player's current level across scene loads and stores it in PlayerPrefs under
 * "ActualLevel", defaulting to 1. Awake loads it before other scripts read actualLevel. Escape,
 * Home, Menu and Space save it, and Z resets it to 1.
 */
using UnityEngine;

public class GameManager : Singleton<GameManager>
{
    public int actualLevel = 1;

    private void Awake()
    {
        base.Awake();
        
        LoadGame();

        DontDestroyOnLoad(gameObject);
    }

    public void LoadGame()
    {
        // User Data
        actualLevel = PlayerPrefs.GetInt("ActualLevel", 1);
    }

    public void SaveGame()
    {
        PlayerPrefs.SetInt("ActualLevel", actualLevel);
    }

    public void ResetSaveGame()
    {
        PlayerPrefs.SetInt("ActualLevel", 1);
        actualLevel = 1;
    }
    
    public void Update(){
        
        // On close game.
        if(Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Home) || Input.GetKeyDown(KeyCode.Menu)){
            SaveGame();
        }

        // Save Game.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            SaveGame();
        }

        // Reset Game.
        if (Input.GetKeyDown(KeyCode.Z))
        {
            ResetSaveGame();
        }
    }
}
