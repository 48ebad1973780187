/*
 * Scene-wide audio hub reached through GetInstance. One source plays background, win and fail
 * music at the music volume. Dedicated sources handle buttons, stars, bites, weapons, chests and
 * deaths, and one-shot pickup sounds go through the SoundPool. SetSoundVolumn pushes the effect
 * volume to all of these and to sources registered from elsewhere. GlobalManager supplies both
 * volumes on a 0 to 100 scale.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AudioController : MonoBehaviour
{
    private static AudioController instance;

    public AudioSource backgroundMusic;

    public AudioClip backgroudnMusicClip;

    public AudioClip failMusicClip;

    public AudioClip winMusicClip;

    public AudioSource customSound;

    public AudioSource starSound;

    public AudioSource biteSound;

    public AudioSource playerGunSound;

    public AudioSource playerMeleeSound;

    public AudioClip[] audioClipList;

    public SoundPool soundPool;

    public AudioSource chestSound;

    public AudioClip unlockClip;

    public AudioClip openClip;

    public AudioSource deathSound;

    public AudioClip[] deathClipList;

    private List<AudioSource> audioList = new List<AudioSource>();

    /// <summary>
    /// Finds the scene's AudioController on first use and caches it. Unity's object truth test also
    /// starts a new search after the cached one has been destroyed. Returns null if the scene has
    /// none.
    /// </summary>
    public static AudioController GetInstance()
    {
        if (!instance)
        {
            instance = (FindObjectOfType(typeof(AudioController)) as AudioController);
        }
        return instance;
    }

    public void PlayButtonSound()
    {
        base.audio.Play();
    }

    public void PlayStarSound()
    {
        this.starSound.Play();
    }

    /// <summary>
    /// type picks one of the first three entries of audioClipList, so the array needs at least
    /// three clips; other values are ignored.
    /// </summary>
    public void PlayCustomSound(int type = 0, bool loop = false)
    {
        if (type < 0 || type > 2)
        {
            return;
        }
        this.customSound.clip = this.audioClipList[type];
        this.customSound.loop = loop;
        this.customSound.Play();
    }

    public void StopCustomSound()
    {
        this.customSound.Stop();
    }

    public void SetMusicVolumn()
    {
        // For example, a musicVolume of 80 gives a source volume of 0.8.
        this.backgroundMusic.volume = GlobalManager.musicVolume / 100f;
    }

    public void SetSoundVolumn()
    {
        // The chained assignment gives every effect source the same value; for example, a seVolume
        // of 50 sets them all to 0.5.
        base.audio.volume = (this.biteSound.volume = (this.playerMeleeSound.volume = (this.playerGunSound.volume = (this.deathSound.volume = (this.chestSound.volume = (this.starSound.volume = (this.customSound.volume = GlobalManager.seVolume / 100f)))))));
        this.soundPool.SetVolumn();
        for (int i = 0; i < this.audioList.Count; i++)
        {
            this.audioList[i].volume = GlobalManager.seVolume / 100f;
        }
    }

    public void PlayBackgroundMusic()
    {
        // Does not set loop, so the source keeps whatever loop setting it last had.
        this.backgroundMusic.clip = this.backgroudnMusicClip;
        this.SetMusicVolumn();
        this.backgroundMusic.Play();
    }

    public void PauseBackgroundMusic()
    {
        this.backgroundMusic.Pause();
    }

    public void PlayWinMusic()
    {
        // Returns early when the win track is already loaded, so repeated calls do not restart it.
        if (this.backgroundMusic.clip == this.winMusicClip)
        {
            return;
        }
        this.backgroundMusic.loop = false;
        this.backgroundMusic.clip = this.winMusicClip;
        this.SetMusicVolumn();
        this.backgroundMusic.Play();
    }

    public void PlayFailMusic()
    {
        if (this.backgroundMusic.clip == this.failMusicClip)
        {
            return;
        }
        this.backgroundMusic.loop = false;
        this.backgroundMusic.clip = this.failMusicClip;
        this.SetMusicVolumn();
        this.backgroundMusic.Play();
    }

    public void Play(AudioClip clip)
    {
        this.soundPool.Play(clip);
    }

    public void PlayBiteSound()
    {
        // A bite that is already playing is not restarted.
        if (!this.biteSound.isPlaying)
        {
            this.biteSound.Play();
        }
    }

    /// <summary>
    /// Keeps the source so that later SetSoundVolumn calls update it, and applies the current
    /// effect volume at once.
    /// </summary>
    public void RegisterSound(AudioSource audio)
    {
        this.audioList.Add(audio);
        audio.volume = GlobalManager.seVolume / 100f;
    }

    public void PlayUnlockSound()
    {
        // Returns while chestSound is playing anything, including the open clip.
        if (this.chestSound.isPlaying)
        {
            return;
        }
        this.chestSound.clip = this.unlockClip;
        this.chestSound.loop = true;
        this.chestSound.Play();
    }

    public void StopUnlockSound()
    {
        this.chestSound.Stop();
    }

    public void PlayOpenSound()
    {
        // Replaces a looping unlock clip and plays once.
        this.chestSound.clip = this.openClip;
        this.chestSound.loop = false;
        this.chestSound.Play();
    }

    public void PlayDeathSound()
    {
        if (!this.deathSound.isPlaying)
        {
            // The integer Range excludes its maximum, so every clip can be picked; deathClipList
            // needs at least one entry.
            this.deathSound.clip = this.deathClipList[UnityEngine.Random.Range(0, this.deathClipList.Length)];
            this.deathSound.Play();
        }
    }
}
