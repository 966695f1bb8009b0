/*
 * Holds the checkmark image and the sound event name that scoring shows and plays for one chest
 * item.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIItem : MonoBehaviour
{
    public Image checkmarkImage;
    public string sound;

    public void SetSprite(Sprite checkmarkSprite, string sounds)
    {
        checkmarkImage.sprite = checkmarkSprite;
        sound = sounds;
    }
}
