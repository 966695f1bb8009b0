using UnityEngine;
using UnityEngine.UI;

public class UI_OldScreen : MonoBehaviour
{
    public RawImage _rawImage;

    /// <summary>
    /// The overlay's shader draws the switch from the value and the direction.
    /// </summary>
    public void Transition(float value, bool isRight)
    {
        _rawImage.material.SetFloat("_Transition", value);
        _rawImage.material.SetFloat("_IsRight", isRight ? 1 : 0);
    }
}
