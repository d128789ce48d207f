/*
 * Plays indexed sound effects through a fixed pool of child AudioSources owned by one scene-wide
 * instance. Awake builds the pool and a cooldown table sized to the sound array. PlaySFX picks a
 * pooled source, copies the chosen entry's AudioSource settings onto it and plays it, while Update
 * counts the cooldowns down. A sound with a nonzero delayTween is refused until its cooldown
 * reaches zero, and when every pooled source is busy a playing one is replaced only if its
 * priority value is higher than the new sound's.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioCenter : MonoBehaviour
{

	public Sounds[] sound;
    /// <summary>
    /// Seconds left before each sound index may play again; zero means ready, and it is indexed
    /// like sound.
    /// </summary>
    private float[] waitForDelay;
    private int numberOfSFX;

    public int numberOfSoundSources = 10;
    AudioSource[] soundSource;
    /// <summary>
    /// Round-robin cursor into soundSource; the search for a free source starts here and leaves the
    /// cursor on the source last chosen.
    /// </summary>
    private int nextSoundSource = 0;

    /// <summary>
    /// Indices whose cooldown is still running, drained by Update.
    /// </summary>
    private List<int> soundsPlaying;

    private static AudioCenter s_Instance = null;
    /// <summary>
    /// Returns the cached instance, else one found in the scene, else a new GameObject with the
    /// component added.
    /// </summary>
    public static AudioCenter instance
    {
        get
        {
            // Singleton mora i sam da se napravi ili nadje, abecedni izbor niti da Singleton.Instance ne vraca null
            if (s_Instance == null)
            {
                s_Instance = (AudioCenter)FindObjectOfType(typeof(AudioCenter));
            }
            // Ovo mora biti odvojeno jer u suprotnom vraca null ako ne postoji u sceni
            if (s_Instance == null)
            {
                // Napravi novi Manager u slucaju da u novoj sceni nema Managera.
                GameObject go = new GameObject("AudioCenter");
                s_Instance = (AudioCenter)go.AddComponent(typeof(AudioCenter));
                Debug.Log("Morao da napravim novi AudioCentar");
            }
            return s_Instance;
        }
    }

    void Awake()
    {
        // The length of sound is captured once here, and PlaySFX rejects any index at or above it.
        numberOfSFX = sound.Length;
        soundsPlaying = new List<int>();
        waitForDelay = new float[numberOfSFX];

        // Set up SFX AudioSources
        numberOfSoundSources = (numberOfSoundSources < 1) ? 10 : numberOfSoundSources;
        soundSource = new AudioSource[numberOfSoundSources];
        for (int i = 0; i < numberOfSoundSources; i++)
        {
            // Each pooled source sits on its own child at this object's position, with playOnAwake
            // off so it stays silent until PlaySFX.
            GameObject go = new GameObject();
            go.name = "SoundSource" + i;
            go.transform.SetParent(transform);
            go.transform.localPosition = Vector3.zero;
            soundSource[i] = go.AddComponent<AudioSource>();
            soundSource[i].playOnAwake = false;
        }
    }

    #region Play SFX

    public void PlaySFX(int index)
    {
        PlaySFX(index, 1f, 1f);
    }

    public void PlaySFX(int index, float pitch)
    {
        // Equal bounds ask for a fixed pitch, still subject to the clamping in the three-argument
        // overload.
        PlaySFX(index, pitch, pitch);
    }

    public void PlaySFX(int index, float pitchMin, float pitchMax)
    {
        // Playing is refused for negative or out-of-range indices, null entries, sound switched
        // off, or a cooldown still running.
        if (index > -1 && SoundManager.SoundOn && numberOfSFX > index && sound[index] != null && waitForDelay[index] == 0)
        {
            if (sound[index].delayTween != 0)
            {
                // The cooldown starts before a source is found, so it applies even if the sound
                // ends up not playing.
                waitForDelay[index] = sound[index].delayTween;
                soundsPlaying.Add(index);
            }

            // Check for next SoundSource available to play SFX
            int SoundSourceIndex = nextSoundSource;
            bool canPlay = true;
            // Walks forward from the cursor, wrapping to 0, until an idle source is found or the
            // walk returns to where it started.
            while (soundSource[nextSoundSource].isPlaying)
            {
                nextSoundSource++;
                if (nextSoundSource >= numberOfSoundSources)
                {
                    nextSoundSource = 0;
                }
                // If all SoundSources are playing audio's
                if (nextSoundSource == SoundSourceIndex)
                {
                    canPlay = false;
                    break;
                }
            }

            // Priority check - Check if audio source has lower priority than playing
            if (!canPlay)
            {
                canPlay = true;
                // In Unity priority 0 is most important, so this skips sources whose value is at
                // or below the new sound's and stops on the first less important one. For example,
                // a new sound at 128 replaces a source at 200 but not one at 128.
                while (soundSource[nextSoundSource].priority <= sound[index].soundSource.priority)
                {
                    // If playing sound has equal or higher priority (lower or equal priority value), change SoundSource
                    nextSoundSource++;
                    if (nextSoundSource >= numberOfSoundSources)
                    {
                        nextSoundSource = 0;
                    }
                    // If all SoundSources are playing audio's
                    if (nextSoundSource == SoundSourceIndex)
                    {
                        canPlay = false;
                        break;
                    }
                }
            }

            if (canPlay)
            {
                if (soundSource[nextSoundSource].isPlaying)
                {
                    soundSource[nextSoundSource].Stop();
                }
                soundSource[nextSoundSource].mute = sound[index].soundSource.mute;
                soundSource[nextSoundSource].clip = sound[index].soundSource.clip;
                soundSource[nextSoundSource].volume = sound[index].soundSource.volume;
                soundSource[nextSoundSource].panStereo = sound[index].soundSource.panStereo;
                soundSource[nextSoundSource].priority = sound[index].soundSource.priority;
                soundSource[nextSoundSource].pitch = sound[index].soundSource.pitch;
                // The default 1,1 range keeps the entry's own pitch. Otherwise the range is
                // clamped to the entry's positive minPitch and maxPitch: a request of 0.8–1.5 with
                // limits 0.9–1.2 gives a random pitch in 0.9–1.2, while a request of 1.5–2 with a
                // maximum of 1.2 leaves min above max, so the pitch is fixed at 1.2.
                if (pitchMax != 1 || pitchMin != 1)
                {
                    if (sound[index].maxPitch > 0)
                    {
                        pitchMax = (pitchMax > sound[index].maxPitch) ? sound[index].maxPitch : pitchMax;
                    }
                    if (sound[index].minPitch > 0)
                    {
                        pitchMin = (pitchMin < sound[index].minPitch) ? sound[index].minPitch : pitchMin;
                    }
                    if (pitchMin > pitchMax)
                    {
                        pitchMin = pitchMax;
                    }
                    soundSource[nextSoundSource].pitch = (pitchMax == pitchMin) ? pitchMin : Random.Range(pitchMin, pitchMax);
                }
                soundSource[nextSoundSource].Play();
            }
        }
    }
    #endregion

    #region Loop
    void Update()
    {
        // Unscaled time lets cooldowns finish while Time.timeScale is 0.
        float dT = Time.unscaledDeltaTime;
        // Iterating backwards keeps RemoveAt from skipping the next entry.
        for (int i = soundsPlaying.Count - 1; i > -1; i--)
        {
            waitForDelay[soundsPlaying[i]] -= dT;
            if (waitForDelay[soundsPlaying[i]] <= 0)
            {
                // Reset to exactly 0, since PlaySFX only accepts a cooldown equal to zero.
                waitForDelay[soundsPlaying[i]] = 0;
                soundsPlaying.RemoveAt(i);
            }
        }
    }
    #endregion
}
