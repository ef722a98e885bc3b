/*
 * Plays the level music and derives game speed from it. InitLevel loads the level's audio and
 * tempo curve, has the caller draw a platform for each strong beat, and resets state.
 * CheckWorldDelta then starts playback and compares audio progress with the distance travelled.
 * SlowMo, Pause and UnPause tween the pitch factor and Time.timeScale together under this object's
 * tween id.
 */
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class GameMusic : MonoBehaviour {
    [Header("Scene")] public AudioSource musicSource;

    [Header("Settings")] public float beatsInUnityMeter;


    /// <summary>
    /// Pitch is the tempo-curve value times the slow-motion factor, so a pause that drives the
    /// factor to 0 stops playback whatever the curve says.
    /// </summary>
    private float Tempo {
        set => musicSource.pitch = value * slowMotionPitch;
    }

    private AudioMetaConfig audioConfig;
    private AnimationCurve tempoCurve;
    private Func<float, int> WorldOffsetToSamples;

    private float worldOffset;
    private float slowMotionPitch;
    private bool isPaused;
    private bool wasPlayed;
    private int currentBeat;

    public Action OnBeat;

    public float Speed {
        get {
            // Beats per second divided by beats per world unit gives units per second; 120 bpm
            // with beatsInUnityMeter 2 yields 1.
            float speedBase = audioConfig.realBpm / 60f / beatsInUnityMeter;
            // Integer division gives the beat index, and OnBeat fires whenever that index passes
            // the last one seen, so a jump of several beats in one frame fires a single event.
            int currentBeat =
                (musicSource.timeSamples - audioConfig.samplesOffsetBeforeFirstTact) / audioConfig.samplesPerBeat;
            if (currentBeat > this.currentBeat) {
                this.currentBeat = currentBeat;
                OnBeat?.Invoke();
            }

            // Cached here for LateUpdate, so pitch follows the curve only while something keeps
            // reading Speed.
            tempoCurveValue = tempoCurve.Evaluate(TrackPoint);
            return speedBase * tempoCurveValue;
        }
    }

    public float TrackPoint => !musicSource.isPlaying
                                   ? 0f
                                   : (float) musicSource.timeSamples / musicSource.clip.samples;

    public float TimeLeft => !musicSource.isPlaying ? 0f : Mathf.Max(0, musicSource.clip.length - musicSource.time);

    public float OneBeatDistance => 1f / beatsInUnityMeter;

    public float StabilizationRate { get; private set; }

    private void Start() {
        musicSource.volume = AudioManager.Instance.MuteMusic ? 0 : 1;
        AudioManager.Instance.OnMuteMusic = value => musicSource.volume = value ? 0 : 1;
    }

    private void LateUpdate() {
        Tempo = tempoCurveValue;
    }


    public void SlowMo(float speedLevel, float timeIn, Ease easeIn, float timeOut, Ease easeOut) {
        // Ignored while any tween with this id is running, including Pause and UnPause ramps.
        if (DOTween.IsTweening(this)) {
            return;
        }
        Debug.Log("Now SlowMo");
        // SetUpdate(true) runs the sequence on unscaled time, so it keeps advancing while it slows
        // Time.timeScale.
        Sequence slowMotionSequence = DOTween.Sequence().SetUpdate(true).SetId(this);
        slowMotionSequence.Insert(0, DOTween.To(() => slowMotionPitch, x => slowMotionPitch = x, speedLevel, timeIn).SetEase(easeIn));
        slowMotionSequence.Insert(0, DOTween.To(() => Time.timeScale, x => Time.timeScale = x, speedLevel, timeIn).SetEase(easeIn));

        slowMotionSequence.Insert(timeIn, DOTween.To(() => slowMotionPitch, x => slowMotionPitch = x, 1f, timeOut).SetEase(easeOut));
        slowMotionSequence.Insert(timeIn, DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 1f, timeOut).SetEase(easeOut));
    }

    public void Pause(float time, Ease ease) {
        isPaused = true;
        DOTween.Kill(this);
        DOTween.To(() => slowMotionPitch, x => slowMotionPitch = x, 0, time).SetUpdate(true).SetEase(ease).SetId(this);
        DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 0, time).SetUpdate(true).SetEase(ease)
               .SetId(this);
    }

    public void UnPause(float time, Ease ease, TweenCallback onComplete) {
        isPaused = false;
        DOTween.Kill(this);
        DOTween.To(() => slowMotionPitch, x => slowMotionPitch = x, 1, time).SetUpdate(true).SetEase(ease).SetId(this);
        DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 1, time).SetUpdate(true).SetEase(ease).SetId(this)
               .OnComplete(onComplete);
    }

    public void Stop() {
        musicSource.Stop();
    }

    public void InitLevel(float firstBeatX, Action<float> DrawPlatformAt) {
        audioConfig = LevelsData.CurrentConfig.audio;
        tempoCurve = LevelsData.CurrentConfig.tempoCurve;
        musicSource.clip = audioConfig.clip;
        Stop();

        // The first strong beat is skipped. Each later one is drawn at its distance past the
        // lead-in: 88200 samples with 22050 samples per beat and beatsInUnityMeter 2 lands 2 units
        // right of firstBeatX.
        foreach (var sample in audioConfig.tacts.SelectMany(t => t.StrongBeatSamples).Skip(1)) {
            float deltaWorldOffset = (sample - audioConfig.samplesOffsetBeforeFirstTact) /
                                     (audioConfig.samplesPerBeat * beatsInUnityMeter);
            DrawPlatformAt(firstBeatX + deltaWorldOffset);
        }

        // Inverse of the mapping above: turns a world offset into the sample the audio should have
        // reached.
        WorldOffsetToSamples = x => audioConfig.samplesOffsetBeforeFirstTact +
                                    (int) (x * (audioConfig.samplesPerBeat *
                                                beatsInUnityMeter));
        worldOffset = 0;
        StabilizationRate = 1;
        DOTween.Kill(this);
        isPaused = false;
        wasPlayed = false;
        slowMotionPitch = 1f;
        currentBeat = 0;
    }

    public void CheckWorldDelta(float worldDelta) {
        // Starts playback once per level, and not while paused, when the negated delta converted
        // to samples is below the lead-in before the first tact.
        if (!wasPlayed && !isPaused && !musicSource.isPlaying &&
            Mathf.CeilToInt(-worldDelta * audioConfig.samplesPerBeat * beatsInUnityMeter) <
            audioConfig.samplesOffsetBeforeFirstTact) {
            musicSource.Play();
            wasPlayed = true;
        }

        if (worldDelta > 0) {
            worldOffset += worldDelta;
            bool good = musicSource.timeSamples > WorldOffsetToSamples(worldOffset);
            // Audio ahead of the distance travelled pulls the rate toward 1.05, audio behind pulls
            // it toward 0.95. Each frame moves only a small share of the way, so the rate changes
            // gradually.
            StabilizationRate = Mathf.Lerp(StabilizationRate, good ? 1.05f : 0.95f, 0.5f * Time.deltaTime);
        }
    }


    private float tempoCurveValue;
}
