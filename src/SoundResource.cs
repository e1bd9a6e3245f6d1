/*
 * Caches the six built-in audio clips by name in a static dictionary filled on first use. Each
 * getter wraps a lookup that loads the cache itself if it is still empty.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's own music and button sounds, from Resources/Sounds, loaded once.
/// </summary>
public static class SoundResource
{
    private static Dictionary<string, AudioClip> clips;

    public static void LoadSoundResources()
    {
        // Repeat calls return here, so the clips are loaded from Resources only once per run.
        if (clips != null)
        {
            return;
        }
        clips = new Dictionary<string, AudioClip>();
        foreach (string name in new string[] { "bgm_01", "bgm_02", "se_buttun_01", "se_buttun_02", "se_buttun_03", "se_buttun_cancel" })
        {
            // An asset missing from Resources/Sounds stores null, and the getters then return that
            // null.
            clips[name] = Resources.Load<AudioClip>("Sounds/" + name);
        }
    }

    private static AudioClip Get(string name)
    {
        // Screens can ask before GameControllerScript.RenderUI loads them.
        LoadSoundResources();
        return clips[name];
    }

    public static AudioClip GetBgm01() { return Get("bgm_01"); }
    public static AudioClip GetBgm02() { return Get("bgm_02"); }
    public static AudioClip GetSeButtun01() { return Get("se_buttun_01"); }
    public static AudioClip GetSeButtun02() { return Get("se_buttun_02"); }
    public static AudioClip GetSeButtun03() { return Get("se_buttun_03"); }
    public static AudioClip GetSeButtunCancel() { return Get("se_buttun_cancel"); }
}
