using UnityEngine;

public class AudioComponent : MonoBehaviour
{
    public enum AudioType
    {
        SFX,
        Music
    }

    public AudioSource source;
    public AudioType type;

    /// <summary>
    /// Plays the source unless its type is muted.
    /// </summary>
    public void Execute()
    {
        bool isMuted = type == AudioType.SFX ? AudioManager.Instance.MuteSounds : AudioManager.Instance.MuteMusic;
        if (!isMuted)
            source.Play();
    }
}
