/*
 * Drives bar heights from an AudioSource's spectrum, only between Play and Stop; each frame Update
 * refills the 64 shared bands.
 */
using UnityEngine;

/// <summary>
/// While playing, each bar's height follows one band of the source's spectrum.
/// </summary>
public class AudioVisualizer : MonoBehaviour
{
    public AudioSource source;
    public Transform[] bars;
    public float maxHeight = 1f;

    private readonly float[] spectrum = new float[64];
    private bool isPlaying;

    public void Play() => isPlaying = true;

    public void Stop() => isPlaying = false;

    private void Update()
    {
        if (!isPlaying)
            return;

        source.GetSpectrumData(spectrum, 0, FFTWindow.Blackman);
        for (int i = 0; i < bars.Length; i++)
        {
            var scale = bars[i].localScale;
            // Bar i reads band i × 64 / bars: four bars read bands 0, 16, 32 and 48, scaled by
            // maxHeight.
            bars[i].localScale = new Vector3(scale.x, spectrum[i * spectrum.Length / bars.Length] * maxHeight, scale.z);
        }
    }
}
