using System;
using UnityEngine;

/// <summary>
/// The level's music and where its beats fall, in samples.
/// </summary>
[CreateAssetMenu(fileName = "AudioMetaConfig", menuName = "Scriptables/Audio Meta Config")]
public class AudioMetaConfig : ScriptableObject {
    public AudioClip clip;
    public float realBpm;
    public int samplesOffsetBeforeFirstTact;
    public int samplesPerBeat;
    public Tact[] tacts;

    [Serializable]
    public class Tact {
        public int[] StrongBeatSamples;
    }
}
