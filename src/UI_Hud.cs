/*
 * Shows LevelManager's turn phase and the end-of-round panels. Start subscribes to phase changes,
 * sets the turn to Awake, shows it and calls TimeHasElapsed. SHandleEndGame opens the win or lose
 * panel, and a win also raises GameManager's actualLevel by one.
 */
using TMPro;
using UnityEngine;

public class UI_Hud : MonoBehaviour
{
    private static UI_Hud _instance;
    public TextMeshProUGUI phaseText;
    public GameObject winPanel;
    public GameObject losePanel;

    // --------------------------------------------------------- MonoBehaviour
    private void Awake()
    {
        _instance = this;
    }

    private void Start()
    {
        // LevelManager.Init clears the subscribers during Awake, so the HUD subscribes here and
        // then begins the round.
        LevelManager levelManager = Singleton<LevelManager>.Instance;
        levelManager.OnChangePhase += LevelManagerOnChangePhase;
        levelManager.actualTurn = LevelManager.TurnPhase.Awake;
        phaseText.text = levelManager.actualTurn.ToString();
        levelManager.TimeHasElapsed();
    }

    // --------------------------------------------------------- PUBLIC METHODS
    public static void SHandleEndGame(bool win)
    {
        // Works through the last-awoken HUD, so it needs this object's Awake to have run first.
        if (win)
        {
            _instance.winPanel.SetActive(true);
            Singleton<GameManager>.Instance.actualLevel += 1;
        }
        else
        {
            _instance.losePanel.SetActive(true);
        }
    }

    private void LevelManagerOnChangePhase(object sender, LevelManager.TurnPhase phase)
    {
        phaseText.text = phase.ToString();
    }
}
