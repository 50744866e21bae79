using UnityEngine;

using System.Collections.Generic;

/// <summary>
/// a clas to manage audio play
/// </summary>
public class AudioManager : MonoBehaviour
{
    static Dictionary<string, AudioSource> audioMap = null;

    /// <summary>
    /// set up audios on start
    /// </summary>
    void Start()
    {
        SetupAudio();
    }

    /// <summary>
    /// set up audios
    /// </summary>
    void SetupAudio()
    {
        if(audioMap != null)
        {
            return;
        }
     
        audioMap = new Dictionary<string, AudioSource>();

        AudioSource audioButtonClick = transform.Find("ButtonClick").GetComponent<AudioSource>();
        audioMap.Add("ButtonClick", audioButtonClick);

        AudioSource audioPressure = transform.Find("Pressure").GetComponent<AudioSource>();
        audioMap.Add("Pressure", audioPressure);

        AudioSource audioFallWater = transform.Find("FallWater").GetComponent<AudioSource>();
        audioMap.Add("FallWater", audioFallWater);

        AudioSource audioTouchSpikeweed = transform.Find("TouchSpikeweed").GetComponent<AudioSource>();
        audioMap.Add("TouchSpikeweed", audioTouchSpikeweed);

        AudioSource audioLand = transform.Find("Land").GetComponent<AudioSource>();
        audioMap.Add("Land", audioLand);

        AudioSource audioWin = transform.Find("Win").GetComponent<AudioSource>();
        audioMap.Add("Win", audioWin);

        AudioSource audioCollect = transform.Find("Collect").GetComponent<AudioSource>();
        audioMap.Add("Collect", audioCollect);

        AudioSource audioMusicSpring = transform.Find("Level_Spring").GetComponent<AudioSource>();
        audioMap.Add("Level_Spring", audioMusicSpring);

        AudioSource audioMusicColdSea = transform.Find("Level_ColdSea").GetComponent<AudioSource>();
        audioMap.Add("Level_ColdSea", audioMusicColdSea);

        MuteMusic(!GamePlayerProfile.MusicOn);
    }

    /// <summary>
    /// audio when button clicked
    /// </summary>
    public static void PlayAudioButtonClick()
    {
        if (!GamePlayerProfile.SoundEffectOn)
        {
            return;
        }

        audioMap["ButtonClick"].Play();
    }

    /// <summary>
    /// audio when pressuring the player
    /// </summary>
    public static void PlayAudioPressure()
    {
        if (!GamePlayerProfile.SoundEffectOn)
        {
            return;
        }

        audioMap["Pressure"].Play();
    }

    /// <summary>
    /// stop pressuring audio
    /// </summary>
    public static void StopAudioPressure()
    {
        audioMap["Pressure"].Stop();
    }

    /// <summary>
    /// audio when touch fall water
    /// </summary>
    public static void PlayAudioFallWater()
    {
        if (!GamePlayerProfile.SoundEffectOn)
        {
            return;
        }

        audioMap["FallWater"].Play();
    }

    /// <summary>
    /// audio when touch spikeweed
    /// </summary>
    public static void PlayAudioTouchSpikeweed()
    {
        if (!GamePlayerProfile.SoundEffectOn)
        {
            return;
        }

        audioMap["TouchSpikeweed"].Play();
    }

    /// <summary>
    /// audio when landing
    /// </summary>
    public static void PlayAudioLand()
    {
        if (!GamePlayerProfile.SoundEffectOn)
        {
            return;
        }

        audioMap["Land"].Play();
    }

    /// <summary>
    /// audio when winning the level
    /// </summary>
    public static void PlayAudioWin()
    {
        if (!GamePlayerProfile.SoundEffectOn)
        {
            return;
        }

        audioMap["Win"].Play();
    }

    /// <summary>
    /// audio when picking up an object
    /// </summary>
    public static void PlayAudioCollect()
    {
        if (!GamePlayerProfile.SoundEffectOn)
        {
            return;
        }

        audioMap["Collect"].Play();
    }

    /// <summary>
    /// music for the level
    /// </summary>
    public static void PlayLevelMusic(string level)
    {
        if (!audioMap.ContainsKey(level))
        {
            return;
        }
        if (audioMap[level] != null)
        {
            audioMap[level].Play();
        }
    }

    /// <summary>
    /// stop music for the level
    /// </summary>
    public static void StopLevelMusic(string level)
    {
        if (!audioMap.ContainsKey(level))
        {
            return;
        }
        if (audioMap[level] != null)
        {
            audioMap[level].Stop();
        }
    }

    /// <summary>
    /// set the music on/off
    /// </summary>
    public static void MuteMusic(bool mute)
    {
        audioMap["Level_Spring"].mute = mute;
        audioMap["Level_ColdSea"].mute = mute;
    }
}
