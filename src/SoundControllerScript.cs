/*
 * Persistent singleton that plays audio through three sources: a general source for one-shot or
 * looping clips, a looping background-music source and a source for overlapping effects. A sound
 * on/off flag lives in PlayerPrefs and, when changed through SetEnabled or Switch, is applied as
 * mute on all three sources.
 */
using UnityEngine;


public class SoundControllerScript : MonoBehaviour
{
    private const string SOUND_STATUS_KEY = "SOUND_STATUS_KEY";
    private const int SOUND_ENABLED = 1;
    private const int SOUND_NOT_ENABLED = 0;
    /// <summary>
    /// Assigned in Awake, so it points to whichever instance woke last.
    /// </summary>
    public static SoundControllerScript instance;
    public AudioSource audioSource;
    public AudioSource bgmAudioSource;
    public AudioSource soundEffectAudioSource;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
    }

    /// <summary>
    /// The general source is stopped first, so a clip looping from an earlier repeat call is halted
    /// before the new clip starts.
    /// </summary>
    public void Play(AudioClip clip, bool isRepeat = false)
    {
        StopAudio();
        if (isRepeat)
        {
            PlayRepeat(clip);
        }
        else{
            PlayOneTime(clip);
        }
    }

    public void PlayBGM(AudioClip clip, float volume = 0.7f)
    {
        StopBGMAudio();
        bgmAudioSource.volume = volume;
        bgmAudioSource.loop = true;
        bgmAudioSource.clip = clip;
        bgmAudioSource.Play();
    }

    /// <summary>
    /// Earlier effects are not stopped, so overlapping calls mix together.
    /// </summary>
    public void PlaySoundEffect(AudioClip clip, float volume = 1.0f)
    {
        soundEffectAudioSource.volume = volume;
        soundEffectAudioSource.PlayOneShot(clip);
    }

    private void PlayOneTime(AudioClip clip)
    {
        audioSource.PlayOneShot(clip);
    }

    private void PlayRepeat(AudioClip clip)
    {
        audioSource.loop = true;
        audioSource.clip = clip;
        audioSource.Play();
    }

    public void Stop()
    {
        StopAudio();
        StopBGMAudio();
        StopSoundEffectAudio();
    }

    public void StopAudio()
    {
        audioSource.Stop();
    }

    public void StopBGMAudio()
    {
        bgmAudioSource.Stop();
    }

    public void StopSoundEffectAudio()
    {
        soundEffectAudioSource.Stop();
    }

    public bool IsPlayingBGM()
    {
        return bgmAudioSource.isPlaying;
    }

    public void UpdateSetting()
    {
        // Muting silences the sources without stopping them, so clips keep their place.
        audioSource.mute = IsMuted();
        bgmAudioSource.mute = IsMuted();
        soundEffectAudioSource.mute = IsMuted();
    }

    public bool IsMuted()
    {
        return !IsEnabled();
    }

    public bool IsEnabled()
    {
        // A missing key reads as SOUND_ENABLED, so sound starts on; any stored value other than 1
        // counts as off.
        return PlayerPrefs.GetInt(SOUND_STATUS_KEY, SOUND_ENABLED) == SOUND_ENABLED ? true : false;
    }

    public void SetEnabled(bool enabled)
    {
        PlayerPrefs.SetInt(SOUND_STATUS_KEY, enabled ? SOUND_ENABLED : SOUND_NOT_ENABLED);
        UpdateSetting();
    }

    public void Switch()
    {
        // Works through the static instance rather than this, toggling the object Awake last
        // registered.
        bool isEnabled = SoundControllerScript.instance.IsEnabled();
        SoundControllerScript.instance.SetEnabled(!isEnabled);
    }

}
