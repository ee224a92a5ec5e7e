/*
 * SharedInstance lazily creates a persistent GameObject whose Awake adds two looping music
 * sources, an effects source and a story-sound source, and loads four clips from Resources. Music
 * alternates between the two sources, so the old track can fade while the new one starts. The
 * switches are read from PlayerPrefs on every call and default to on.
 */
using UnityEngine;

/// <summary>
/// Plays the menu and gameplay music, the click and tap sounds and the story's sounds from the
/// asset cache. The music and effects switches are stored in PlayerPrefs; switching music fades
/// the old one out.
/// </summary>
public class AudioManager : MonoBehaviour
{
    private const string MUSIC_KEY = "_audio_music_enabled";
    private const string SFX_KEY = "_audio_sfx_enabled";
    private const float MUSIC_FADE_TIME = 1f;

    private static AudioManager _instance;

    private AudioSource[] musicSources;
    /// <summary>
    /// Index, 0 or 1, of the music source started last.
    /// </summary>
    private int currentMusic;
    private AudioSource sfxSource;
    private AudioSource assetSoundSource;
    private AudioClip backgroundMusic, gamePlayMusic, clickSound, tapSound;

    private AudioManager()
    {
    }

    public static AudioManager SharedInstance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("_AudioManager").AddComponent<AudioManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    void Awake()
    {
        musicSources = new AudioSource[] { gameObject.AddComponent<AudioSource>(), gameObject.AddComponent<AudioSource>() };
        foreach (AudioSource source in musicSources)
            source.loop = true;
        sfxSource = gameObject.AddComponent<AudioSource>();
        assetSoundSource = gameObject.AddComponent<AudioSource>();

        backgroundMusic = Resources.Load<AudioClip>("Sounds/music_background");
        gamePlayMusic = Resources.Load<AudioClip>("Sounds/music_gameplay");
        clickSound = Resources.Load<AudioClip>("Sounds/click");
        tapSound = Resources.Load<AudioClip>("Sounds/tap");
    }

    /// <summary>
    /// Starts the menu music (or the clip given); the music playing before fades out over
    /// fadeDuration seconds, or stops at once when fadeOut is off or the duration is zero.
    /// </summary>
    public void PlayBackgroundMusic(bool fadeOut = true, float fadeDuration = MUSIC_FADE_TIME, AudioClip clip = null)
    {
        PlayMusic(clip != null ? clip : backgroundMusic, fadeOut, fadeDuration);
    }

    public void PlayGamePlayMusic(bool fadeOut)
    {
        PlayMusic(gamePlayMusic, fadeOut, MUSIC_FADE_TIME);
    }

    private void PlayMusic(AudioClip clip, bool fadeOut, float fadeDuration)
    {
        AudioSource old = musicSources[currentMusic];
        // Asking for the track already playing does nothing, so repeated calls never restart it.
        if (old.clip == clip && old.isPlaying)
            return;

        if (old.isPlaying)
        {
            // Fades only when asked to and the duration is positive; otherwise the old track stops
            // at once.
            if (fadeOut && fadeDuration > 0)
                old.FadeOut(this, fadeDuration);
            else
                old.Stop();
        }

        // Flips between the two sources: 0 becomes 1, and 1 becomes 0.
        currentMusic = 1 - currentMusic;
        AudioSource next = musicSources[currentMusic];
        next.clip = clip;
        // With music off the clip is still assigned, so turning music on later can start it.
        if (IsMusicEnabled())
            next.Play();
    }

    public void PlayButtonClickedSound(AudioClip clip = null)
    {
        PlayEffect(clip != null ? clip : clickSound);
    }

    public void PlayTapSound()
    {
        PlayEffect(tapSound);
    }

    private void PlayEffect(AudioClip clip)
    {
        // PlayOneShot lets clicks and taps overlap on the one effects source.
        if (clip != null && IsSfxEnabled())
            sfxSource.PlayOneShot(clip);
    }

    public void PlayAssetCacheSound(string assetCacheKey)
    {
        AudioClip clip = AssetCache.instance.LoadAudioClip(assetCacheKey);
        if (clip == null || !IsSfxEnabled())
            return;
        // Story sounds replace each other, so only one plays at a time.
        assetSoundSource.Stop();
        assetSoundSource.clip = clip;
        assetSoundSource.Play();
    }

    public void StopAssetCacheSound()
    {
        assetSoundSource.Stop();
    }

    public bool IsMusicEnabled()
    {
        // A missing key reads as 1, so both switches start on.
        return PlayerPrefs.GetInt(MUSIC_KEY, 1) == 1;
    }

    public bool IsSfxEnabled()
    {
        return PlayerPrefs.GetInt(SFX_KEY, 1) == 1;
    }

    public void ToggleMusicSettings()
    {
        bool enabled = !IsMusicEnabled();
        PlayerPrefs.SetInt(MUSIC_KEY, enabled ? 1 : 0);
        // Turning music on restarts the current track from its start. Turning it off stops both
        // sources, which also cuts a fade in progress.
        if (enabled)
            musicSources[currentMusic].Play();
        else
            foreach (AudioSource source in musicSources)
                source.Stop();
    }

    public void ToggleSfxSettings()
    {
        bool enabled = !IsSfxEnabled();
        PlayerPrefs.SetInt(SFX_KEY, enabled ? 1 : 0);
        // Switching effects off stops the story sound; one-shot clicks already sounding play to
        // their end.
        if (!enabled)
            assetSoundSource.Stop();
    }
}
