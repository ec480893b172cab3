/*
 * Awake stores this object in the static instance and takes the AudioSource and StatsController
 * from the same GameObject, so both components must sit beside it. Each public method passes one
 * inspector-set clip to Play, which reads the sound setting from PlayerPrefs on every call.
 */
using UnityEngine;

/// <summary>
/// Plays the game's sounds on one AudioSource, and none while Sound is off.
/// </summary>
public class SoundController : MonoBehaviour
{
    public static SoundController instance;

    [SerializeField]
    AudioClip oops;
    [SerializeField]
    AudioClip sweet;
    [SerializeField]
    AudioClip sweet2;
    [SerializeField]
    AudioClip cantPlace;
    [SerializeField]
    AudioClip click;
    [SerializeField]
    AudioClip menuOpen;
    [SerializeField]
    AudioClip menuClose;
    [SerializeField]
    AudioClip coins;

    AudioSource source;
    StatsController stats;

    void Awake()
    {
        instance = this;
        source = GetComponent<AudioSource>();
        stats = GetComponent<StatsController>();
    }

    void Play(AudioClip clip)
    {
        if (stats.SoundOn)
        {
            // PlayOneShot lets clips overlap instead of cutting off one already playing.
            source.PlayOneShot(clip);
        }
    }

    public void PlayOops() { Play(oops); }
    public void PlaySweet() { Play(sweet); }
    public void PlaySweet2() { Play(sweet2); }
    public void PlayCantPlace() { Play(cantPlace); }
    public void PlayClick() { Play(click); }
    public void PlayMenuOpen() { Play(menuOpen); }
    public void PlayMenuClose() { Play(menuClose); }
    public void PlayCoins() { Play(coins); }
}
