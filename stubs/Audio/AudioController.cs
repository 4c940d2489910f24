// Stand-in for the audio kit's AudioController: it plays nothing, and keeps music and sound on or off.
using UnityEngine;

public class AudioController
{
    public static AudioController Instance = new AudioController();

    /// <summary>Sound effects off.</summary>
    public bool DisableAudio { get; set; }
    public static bool MusicEnabled { get; private set; } = true;
    public static bool MusicPaused { get; private set; }
    public static string CurrentMusic { get; private set; }

    public static void Play(string audioId)
    {
    }

    public static void EnableMusic(bool enable)
    {
        MusicEnabled = enable;
    }

    public static void PlayMusic(string audioId)
    {
        CurrentMusic = audioId;
        MusicPaused = false;
    }

    public static void PauseMusic()
    {
        MusicPaused = true;
    }

    public static void UnpauseMusic(float fadeIn = 0f)
    {
        MusicPaused = false;
    }
}
