/*
 * Plays short sound effects through the AudioSource that RequireComponent keeps on the same
 * object. Each public method passes one clip field to a private player, which reads
 * GameStateController's mute flag on every call, so muting silences the next sound without
 * touching the source.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioManager : Singleton<AudioManager>
{
    [Header("Звуки")]
    public AudioClip win;
    public AudioClip lose;
    public AudioClip click;
    public AudioClip windowFast;
    public AudioClip windowLong;
    public AudioClip darkMode;
    public AudioClip star1;
    public AudioClip star2;
    public AudioClip star3;
    public AudioClip perfect;

    AudioSource source;

    protected override void Awake()
    {
        base.Awake();
        source = GetComponent<AudioSource>();
    }

    public void PlayWin()
    {
        Play(win);
    }

    public void PlayLose()
    {
        Play(lose);
    }

    public void PlayClick()
    {
        Play(click);
    }

    public void PlayWindowFast()
    {
        Play(windowFast);
    }

    public void PlayWindowLong()
    {
        Play(windowLong);
    }

    public void PlayDarkMode()
    {
        Play(darkMode);
    }

    public void PlayStar1()
    {
        Play(star1);
    }

    public void PlayStar2()
    {
        Play(star2);
    }

    public void PlayStar3()
    {
        Play(star3);
    }

    public void PlayPerfect()
    {
        Play(perfect);
    }

    void Play(AudioClip clip)
    {
        if (!GameStateController.Instance.GetSoundMuted())
        {
            // PlayOneShot lets clips overlap, so a quick run of sounds, such as the three stars,
            // does not cut the earlier ones off.
            source.PlayOneShot(clip);
        }
    }
}
