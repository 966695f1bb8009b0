/*
 * Gives a UI button a pressed sprite and an FMOD click sound, and can make it a mute toggle for
 * the music or UI bus. Start looks up both buses, remembers the button's normal sprite and creates
 * the click event instance. It also sets an attached Toggle to show whether its bus is unmuted.
 * Pointer down and pointer up start the same instance with the "Type" parameter set to 0 and 1.
 * SetSoundVolume and SetMusicVolume flip their bus's mute state.
 */
using FMODUnity;
using FMOD.Studio;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// This class listens for pointer events and
/// changes the sprite to pressedImage when pressed
/// and changes back when pointer is released
/// </summary>
public class UIChangeSpriteOnPress : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField] private Sprite pressedImage = null;
    private Sprite defaultImage;
    private Button button = null;
    private Toggle toggle = null;
    //sound button

    [SerializeField]
    public string buttonClickedSound;
    private FMOD.Studio.EventInstance buttonSound;
    private Bus musicBus;
    private Bus soundBus;

    //toggle
    public bool isMusic;
    public bool isAudio;
    private bool musicMute;
    private bool audioMute;
    public bool isAudioManager;

    private void Start()
    {
        soundBus = FMODUnity.RuntimeManager.GetBus("bus:/UI");
        musicBus = FMODUnity.RuntimeManager.GetBus("bus:/Music");
        button = GetComponent<Button>();
        toggle = GetComponent<Toggle>();

        if(pressedImage != null)
        {
            // The normal sprite is stored only when a pressed sprite is set, since only then is it
            // swapped. This needs a Button component.
            defaultImage = button.image.sprite;
        }
        
        if(buttonClickedSound != null)
        {
            buttonSound = FMODUnity.RuntimeManager.CreateInstance(buttonClickedSound);
        }


        if (isMusic)
        {
            // Reads the bus's current mute state, so the toggle matches a choice made earlier.
            // Writing the same value back leaves the bus as it was. A Toggle component is required
            // when isMusic or isAudio is set.
            musicBus.getMute(out bool MusicMute);
            if (MusicMute)
            {
                toggle.isOn = false;
                musicBus.setMute(true);
            }
            else
            {
                toggle.isOn = true;
                musicBus.setMute(false);
            }
        }

        if (isAudio)
        {
            soundBus.getMute(out bool SoundMute);
            if (SoundMute)
            {
                toggle.isOn = false;
                soundBus.setMute(true);
            }
            else
            {
                toggle.isOn = true;
                soundBus.setMute(false);
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (pressedImage != null)
        {
            button.image.sprite = pressedImage;
        }
        
        // Down and up restart the same event instance, told apart only by the "Type" value.
        buttonSound.setParameterByName("Type", 0);
        buttonSound.start();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if(pressedImage != null)
        {
            button.image.sprite = defaultImage;
        }
        
        buttonSound.setParameterByName("Type", 1);
        buttonSound.start();
    }

    private void OnDestroy()
    {
        // Frees the instance created in Start.
        buttonSound.release();
    }

    public void SetSoundVolume()
    {
        soundBus = FMODUnity.RuntimeManager.GetBus("bus:/UI");
        // Reads the current mute state and sets the opposite, so a muted bus becomes unmuted and
        // the reverse.
        soundBus.getMute(out bool SoundMute);
        if (SoundMute)
        {
            soundBus.setMute(false);
        }
        else
        {
            soundBus.setMute(true);
        }
    }

    public void SetMusicVolume()
    {
        musicBus = FMODUnity.RuntimeManager.GetBus("bus:/Music");
        // Same flip as SetSoundVolume, applied to the music bus.
        musicBus.getMute(out bool MusicMute);
        if (MusicMute)
        {
            musicBus.setMute(false);
        }
        else
        {
            musicBus.setMute(true);
        }
    }
}
