/*
 * Switches a button image between two colors on each ChangeColor call, except during the Awake
 * phase, the same phase in which LfObjects.OnSelect ignores selection.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIChangeButtonColor : MonoBehaviour
{
    public Image buttonImage;
    public Color defaultColor;
    public Color selectedColor;

    private void Start()
    {
        buttonImage.color = defaultColor;
    }

    public void ChangeColor()
    {
        if (Singleton<LevelManager>.Instance.actualTurn != LevelManager.TurnPhase.Awake)
        {
            // Any color other than defaultColor counts as selected and is switched back to
            // default.
            if (buttonImage.color != defaultColor)
            {
                buttonImage.color = defaultColor;
            }
            else
            {
                buttonImage.color = selectedColor;
            }
        }
    }
}
