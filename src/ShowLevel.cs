/*
 * Writes GameManager's current level into a text label every frame, once GameManager exists.
 */
using TMPro;
using UI;
using UnityEngine;

public class ShowLevel : MonoBehaviour
{
    public TextMeshProUGUI text;

    private void Update()
    {
        if(Singleton<GameManager>.Instance != null) { 
            text.text = $"level: {Singleton<GameManager>.Instance.actualLevel}";
        }
    }
}
