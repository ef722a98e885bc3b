using System;
using UnityEngine;

/// <summary>
/// Mute flags, kept in PlayerPrefs and read from there on every access.
/// </summary>
public class AudioManager {
    private static AudioManager m_instance;

    public static AudioManager Instance => m_instance ?? (m_instance = new AudioManager());

    public Action<bool> OnMuteMusic;

    public bool MuteSounds {
        get => PlayerPrefs.GetInt("Mute_Sounds", 0) == 1;
        set => PlayerPrefs.SetInt("Mute_Sounds", value ? 1 : 0);
    }

    public bool MuteMusic {
        get => PlayerPrefs.GetInt("Mute_Music", 0) == 1;
        set {
            PlayerPrefs.SetInt("Mute_Music", value ? 1 : 0);
            OnMuteMusic?.Invoke(value);
        }
    }
}
