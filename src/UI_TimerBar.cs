/*
 * Writes a whole number of seconds as plain text on the assigned component.
 */
using TMPro;
using UnityEngine;

public class UI_TimerBar : MonoBehaviour
{
    public TextMeshProUGUI text;

    public void SetTextSeconds(int seconds)
    {
        text.text = seconds.ToString();
    }
}
