// Stand-in for the audio kit's AudioController: it plays nothing, and keeps music and sound on or off.
using UnityEngine;

public class AudioController
{
    public static AudioController Instance = new AudioController();

    /// <summary>Sound effects off.</summary>
    public bool DisableAudio { get; set; }

    public static void Play(string audioId)
    {
    }

    public static void EnableMusic(bool enable)
    {
    }

    public static void PlayMusic(string audioId)
    {
    }

    public static void PauseMusic()
    {
    }

    public static void UnpauseMusic(float fadeIn = 0f)
    {
    }
}
