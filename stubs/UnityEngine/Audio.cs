// Stand-in for the engine's audio (no sound is made): AudioClip sample data, AudioSource play state and time
// (advancing with unscaled time, as audio ignores timeScale), and a Microphone device whose samples the host feeds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        float[] data = new float[0];
        int m_Channels = 1, m_Frequency = 44100;
        AudioClip() { }

        public int samples { get { return data.Length / m_Channels; } }
        public int channels { get { return m_Channels; } }
        public int frequency { get { return m_Frequency; } }
        public float length { get { return samples / (float)m_Frequency; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, data = new float[lengthSamples * channels], m_Channels = channels, m_Frequency = frequency };
        }

        /// <summary>Copies interleaved samples from offsetSamples on, wrapping at the end of the clip.</summary>
        public bool GetData(float[] buffer, int offsetSamples)
        {
            if (data.Length == 0) return false;
            for (int i = 0; i < buffer.Length; i++) buffer[i] = data[(offsetSamples * m_Channels + i) % data.Length];
            return true;
        }

        internal void Write(int sample, float value) { data[sample] = value; }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        float m_Pitch = 1f;
        [NonSerialized] bool playing;
        [NonSerialized] float position, at;
        [NonSerialized] readonly List<float> oneShotEnds = new List<float>();
        internal static readonly List<string> played = new List<string>();

        static float Now { get { return Time.unscaledTime; } }

        // Brings position up to now; a clip that has run out stops (time back to 0) unless it loops.
        void Sync()
        {
            if (playing) position += (Now - at) * m_Pitch;
            at = Now;
            if (!playing || clip == null) return;
            float len = clip.length;
            if (position < len) return;
            if (loop && len > 0) position %= len;
            else { playing = false; position = 0; }
        }

        public float pitch { get { return m_Pitch; } set { Sync(); m_Pitch = value; } }
        public float time
        {
            get { Sync(); return position; }
            set { Sync(); position = Mathf.Clamp(value, 0, clip != null ? clip.length : 0); }
        }
        public bool isPlaying { get { Sync(); return playing || oneShotEnds.Any(e => e > Now); } }

        public void Play()
        {
            if (clip == null) return;
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            Sync();
            if (playing) position = 0;
            playing = true;
            AudioSource.played.Add(clip.name);
        }

        public void PlayOneShot(AudioClip shot)
        {
            if (shot == null) { Debug.LogError("PlayOneShot was called with a null AudioClip."); return; }
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            oneShotEnds.RemoveAll(e => e <= Now);
            oneShotEnds.Add(Now + shot.length / Math.Abs(m_Pitch));
            AudioSource.played.Add(shot.name);
        }

        public void Stop() { playing = false; position = 0; at = Now; oneShotEnds.Clear(); }

        internal override void OnObjectDeactivated() { base.OnObjectDeactivated(); Stop(); }
    }

    public static class Microphone
    {
        static AudioClip recording;
        static bool looping;
        static int position;

        /// <summary>Starts the (single, stand-in) device recording into a new clip of lengthSec seconds.</summary>
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            recording = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            looping = loop;
            position = 0;
            return recording;
        }
        public static void End(string deviceName) { recording = null; position = 0; }
        /// <summary>The sample the next fed sample is written to.</summary>
        public static int GetPosition(string deviceName) { return recording != null ? position : 0; }

        internal static void Feed(float[] samples)
        {
            foreach (var s in samples)
            {
                if (recording == null) return;
                recording.Write(position++, s);
                if (position < recording.samples) continue;
                position = 0;
                if (!looping) recording = null;
            }
        }

        internal static void ResetState() { recording = null; position = 0; }
    }

    public static partial class EngineHost
    {
        /// <summary>Writes samples into the microphone recording at its current position (nothing when not recording).</summary>
        public static void FeedMicrophone(float[] samples) { Microphone.Feed(samples); }
        /// <summary>The clip names of every AudioSource.Play/PlayOneShot since the last reset, in order.</summary>
        public static IList<string> PlayedSounds { get { return AudioSource.played; } }
    }
}
