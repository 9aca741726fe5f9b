using UnityEngine;

/// <summary>
/// Records the default microphone; loudness is 100 times the mean absolute level of the latest 256
/// samples, so blowing reads above 10. It stays 0 without a microphone.
/// </summary>
public class MicrophoneInput : MonoBehaviour
{
    const int Window = 256;
    public float loudness;
    AudioClip clip;
    float[] samples = new float[Window];

    void Start()
    {
        clip = Microphone.Start(null, true, 1, 44100);
    }

    void Update()
    {
        if (clip == null) return;
        // Just after the recording wraps there is no whole window behind it; keep the last value.
        int pos = Microphone.GetPosition(null) - Window;
        if (pos < 0) return;
        clip.GetData(samples, pos);
        float sum = 0;
        foreach (var s in samples) sum += Mathf.Abs(s);
        loudness = sum / Window * 100f;
    }

    void OnDestroy()
    {
        if (clip != null) Microphone.End(null);
    }
}
