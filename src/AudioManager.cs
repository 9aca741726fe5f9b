using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Plays BGM on its own looping AudioSource, fire-and-forget SEs as one-shots on a shared source and
/// managed SEs on a small pool of AudioSources added to this object. Clips by path come from
/// Resources; with localize the current language's clip is loaded through LocalizeSystem.
/// </summary>
public class AudioManager : SingletonMonoBehaviour<AudioManager>
{
    public static class BGM
    {
        public enum ID
        {
            BGM_top,
            BGM_work,
        }
    }

    // 共通のタッチ音
    const string GeneralSEPath = "_Common/touch";

    AudioSource bgmSource;
    AudioSource seSource;
    // Managed voices: each pooled source and the handle of the voice it plays now.
    readonly Dictionary<AudioSource, AudioHandle> voices = new Dictionary<AudioSource, AudioHandle>();

    #region BGM
    public void PlayBGM(BGM.ID id)
    {
        PlayBGM(id.ToString());
    }

    /// <summary>
    /// Replaces the current BGM. fade is accepted for the callers, who always pass 0; it cuts at once.
    /// </summary>
    public void PlayBGM(string name, bool localize = false, float fade = 0)
    {
        LoadClip(name, localize, clip =>
        {
            if (bgmSource == null)
            {
                bgmSource = gameObject.AddComponent<AudioSource>();
                bgmSource.loop = true;
            }
            bgmSource.clip = clip;
            bgmSource.Play();
        });
    }

    public void StopBGM(float fade = 0)
    {
        if (bgmSource != null) bgmSource.Stop();
    }
    #endregion

    #region SE
    public void PlaySE(string path, bool localize = false)
    {
        LoadClip(path, localize, PlaySE);
    }

    public void PlaySE(AudioClip clip)
    {
        if (clip == null) return;
        if (seSource == null) seSource = gameObject.AddComponent<AudioSource>();
        seSource.PlayOneShot(clip);
    }

    public void PlaySE(AudioClip[] clips)
    {
        PlaySE(clips[Random.Range(0, clips.Length)]);
    }

    public void PlayGeneralSE()
    {
        PlaySE(GeneralSEPath);
    }

    public void StopAllSE()
    {
        if (seSource != null) seSource.Stop();
        foreach (var s in voices.Keys) s.Stop();
    }
    #endregion

    #region Managed SE
    public AudioHandle PlayManageSE(string path, AudioHandle handle = null, AudioPlayOption option = null, bool localize = false)
    {
        AudioHandle result = null;
        LoadClip(path, localize, clip => result = PlayManageSE(clip, handle, option));
        return result;
    }

    public AudioHandle PlayManageSE(AudioClip[] clips, AudioHandle handle)
    {
        return PlayManageSE(clips[Random.Range(0, clips.Length)], handle);
    }

    /// <summary>
    /// Stops the voice of the previous handle, then plays clip on a free source and returns its handle
    /// (null when there is no clip).
    /// </summary>
    public AudioHandle PlayManageSE(AudioClip clip, AudioHandle handle, AudioPlayOption option = null)
    {
        StopManageSE(handle);
        if (clip == null) return null;

        AudioSource source = null;
        foreach (var s in voices.Keys)
        {
            if (!s.isPlaying) { source = s; break; }
        }
        if (source == null) source = gameObject.AddComponent<AudioSource>();

        var result = new AudioHandle { source = source };
        voices[source] = result;
        source.clip = clip;
        source.loop = option != null && option.loop;
        source.volume = 1;
        source.pitch = 1;
        source.Play();
        if (option != null) source.time = option.time;
        return result;
    }

    public void StopManageSE(AudioHandle handle)
    {
        if (Owns(handle)) handle.source.Stop();
    }

    public bool IsPlayingManageSE(AudioHandle handle)
    {
        return Owns(handle) && handle.source.isPlaying;
    }

    public float GetTimeManageSE(AudioHandle handle)
    {
        return IsPlayingManageSE(handle) ? handle.source.time : 0;
    }

    public void SetVolumeSE(AudioHandle handle, float volume)
    {
        if (Owns(handle)) handle.source.volume = volume;
    }

    public void SetPitchSE(AudioHandle handle, float pitch)
    {
        if (Owns(handle)) handle.source.pitch = pitch;
    }
    #endregion

    #region private
    // A handle is live while its source still plays its voice, not a later one.
    bool Owns(AudioHandle handle)
    {
        AudioHandle current;
        return handle != null && handle.source != null && voices.TryGetValue(handle.source, out current) && current == handle;
    }

    // The language folder is <ResourceDirPath>/<language>/. LoadResource calls back within the call.
    void LoadClip(string path, bool localize, Action<AudioClip> onLoad)
    {
        if (!localize)
        {
            onLoad(Resources.Load<AudioClip>(path));
            return;
        }
        var dir = LocalizeSystem.BuildResourcePath(LocalizeSystem.CurrentLanguage.ToString(), null);
        LocalizeSystem.LoadResource<AudioClip>(LocalizeSystem.BuildResourcePath(path, dir), (p, clip) => onLoad(clip));
    }
    #endregion
}
