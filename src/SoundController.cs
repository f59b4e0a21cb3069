using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the clips under Resources/Sounds, one AudioSource per name; looped sounds are music.
/// </summary>
public static class SoundController
{
    private const string SoundLevelKey = "SoundLevel";
    private const string MusicLevelKey = "MusicLevel";

    private static GameObject holder;
    private static readonly Dictionary<string, AudioSource> sources = new Dictionary<string, AudioSource>();

    public static void Play(string name, bool loop = false, bool filterDuplicate = false)
    {
        var clip = Resources.Load<AudioClip>("Sounds/" + name);
        if (clip == null) return;

        if (holder == null)
        {
            holder = new GameObject("SoundController");
            Object.DontDestroyOnLoad(holder);
            sources.Clear();
        }
        AudioSource source;
        if (!sources.TryGetValue(name, out source))
        {
            source = holder.AddComponent<AudioSource>();
            sources[name] = source;
        }
        if (filterDuplicate && source.isPlaying) return;

        source.clip = clip;
        source.loop = loop;
        source.volume = loop ? GetMusicLevel() : GetSoundLevel();
        source.Play();
        if (source.volume > 0) Debug.Log("Sound: play " + name);
    }

    public static void Stop(string name)
    {
        AudioSource source;
        if (sources.TryGetValue(name, out source) && source != null && source.isPlaying)
        {
            source.Stop();
            if (source.volume > 0) Debug.Log("Sound: stop " + name);
        }
    }

    public static float GetSoundLevel()
    {
        return PlayerPrefs.GetFloat(SoundLevelKey, 1);
    }

    public static void SetSoundLevel(float level)
    {
        PlayerPrefs.SetFloat(SoundLevelKey, level);
        UpdateVolumes();
    }

    private static float GetMusicLevel()
    {
        return PlayerPrefs.GetFloat(MusicLevelKey, 1);
    }

    public static void SetMusicLevel(float level)
    {
        PlayerPrefs.SetFloat(MusicLevelKey, level);
        UpdateVolumes();
    }

    /// <summary>
    /// Applies the levels to the sources, so that music already playing follows its level.
    /// </summary>
    private static void UpdateVolumes()
    {
        foreach (var source in sources.Values)
        {
            if (source != null) source.volume = source.loop ? GetMusicLevel() : GetSoundLevel();
        }
    }
}
