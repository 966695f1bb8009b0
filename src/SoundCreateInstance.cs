/*
 * Plays FMOD sounds for a scene: level music, a page-turn event set in the Inspector, and a swipe
 * event used by both the switch and button methods. Start begins the music only when a
 * LevelManager exists and isInGame is set. OnDestroy stops and releases the music instance. If the
 * level timer holds exactly 30 when the music starts, an announcer event plays and the music skips
 * ahead.
 */
using UnityEngine;

public class SoundCreateInstance : MonoBehaviour
{
    public string pageTurn;
    private FMOD.Studio.EventInstance music;
    public bool isInGame;

    void Start()
    {
        if (Singleton<LevelManager>.Instance != null && isInGame)
        {
            PlayMusicLevel();
        }
        else
        {
            music.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
        
    }

    // Update is called once per frame
    private void Update()
    {
    }

    private void OnDestroy()
    {
        music.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        music.release();
    }
    
    public void SetStopMusic()
    {
        music.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
    }
    public void PlayPageTurn()
    {
        if (pageTurn != null)
        {
            FMODUnity.RuntimeManager.PlayOneShot(pageTurn);
        }
    }
    
    public void PlaySwitchSound()
    {
        FMODUnity.RuntimeManager.PlayOneShot("event:/UI/Gameplay/UI_Game_SwipeCamera");
    }
    
    public void PlayButtonSound()
    {
        FMODUnity.RuntimeManager.PlayOneShot("event:/UI/Gameplay/UI_Game_SwipeCamera");
    }
    
    public void PlayMusicLevel()
    {
        music = FMODUnity.RuntimeManager.CreateInstance("event:/GamePlay/Gameplay_Music01");
        music.start();

        if (Singleton<LevelManager>.Instance != null && Singleton<LevelManager>.Instance._timerLeft == 30f)
        {
            FMODUnity.RuntimeManager.PlayOneShot("event:/UI/Announcer/UI_Announcer_HarryUp");
            // setTimelinePosition takes milliseconds, so this starts the music 50 s in.
            music.setTimelinePosition(1000 * 50);
        }
    }
}
