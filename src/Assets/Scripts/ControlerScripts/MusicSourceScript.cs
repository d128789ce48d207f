/*
 * Keeps a single music player alive across scene loads and drives its volume from the game's sound
 * settings. On Start, an instance that finds another object with the same name but a different
 * GameObject destroys itself. The one that stays is marked persistent, starts silent, plays with a
 * fade-in if music is on, and subscribes to the settings' stop, play and volume events. FadeIn and
 * FadeOut share the percent, increment and volume fields with the Fade coroutine, so starting a
 * new fade overwrites the state of one already running.
 */
using UnityEngine;
using System.Collections;
using PreviewLabs;

[RequireComponent(typeof(AudioSource))]
public class MusicSourceScript : MonoBehaviour
{

	private AudioSource thisAudioSrc;

	private float startVolume;
	private float targetVolume;
	private float increment;
	private float percent;

	public bool restartOnToggle = true;
	public float awakeFadeInTime;

	private bool destroyOnFadeEnd;

	bool copyExists;

	void Start()
	{
		MusicSourceScript[] objs = FindObjectsOfType<MusicSourceScript>();
		
		if (objs.Length > 1)
		{
			// We already have a copy
			// Now we need to check if that copy is coming from another level because Music insisted to not die in between maplevel switches! :(
			
			for(int i=0;i<objs.Length;i++)
			{
				// Matching by name lets the copy carried over from an earlier scene survive, while
				// the newly loaded one destroys itself before any setup or event subscription.
				if(objs[i].gameObject.name == gameObject.name && objs[i].gameObject != gameObject)
				{
					copyExists = true;
				}
			}
		}
		
		if (copyExists)
		{
			// We have a copy from other scene so kill it!
			DestroyMusic();
		}
		else
		{
			DontDestroyOnLoad(gameObject);
			thisAudioSrc = GetComponent<AudioSource>();
			thisAudioSrc.ignoreListenerVolume = true;
			// Starting at zero lets the fade-in rise from silence instead of jumping to full
			// volume.
			thisAudioSrc.volume = 0;
			
			if (SoundManager.MusicOn)
			{
				thisAudioSrc.Play();
				FadeIn(awakeFadeInTime);
			}
			
			SoundManager.MusicChange += ChangedVolume;
			SoundManager.MusicStop += StopMusic;
			SoundManager.MusicPlay += PlayMusic;
		}
	}
	
	void OnDestroy()
	{
		// Removing a handler that was never added does nothing, so this also holds for a destroyed
		// duplicate that never subscribed.
		SoundManager.MusicChange -= ChangedVolume;
		SoundManager.MusicStop -= StopMusic;
		SoundManager.MusicPlay -= PlayMusic;
	}
	
	private void ChangedVolume(object obj, System.EventArgs args)
	{
		thisAudioSrc.volume = 1.0f * SoundManager.MusicVolume;
	}
	
	private void StopMusic(object obj, System.EventArgs args)
	{
		// With restartOnToggle, Stop rewinds so PlayMusic starts the track over; muting instead
		// keeps playback running silently, so the position moves on.
		if (restartOnToggle)
		{
			thisAudioSrc.Stop();
		}
		else
		{
			thisAudioSrc.mute = true;
		}
	}
	
	private void PlayMusic(object obj, System.EventArgs args)
	{
		if (restartOnToggle)
		{
			thisAudioSrc.Play();
		}
		else
		{
			thisAudioSrc.mute = false;
		}
	}
	
	public void FadeIn(float _time)
	{
		if (_time > 0)
		{
			// increment is the fraction of the fade covered per second; for _time 2 it is 0.5, so
			// percent reaches 1 after about two seconds.
			increment = 1f / _time;
			
			percent = 0;
			startVolume = 0;
			targetVolume = SoundManager.MusicVolume;
			
			StartCoroutine(Fade());
		}
		else
		{
			thisAudioSrc.volume = SoundManager.MusicVolume;
		}
	}
	
	public void FadeOut(float _time, bool _destroy = false)
	{
		if (_time > 0)
		{
			increment = 1f / _time;
			percent = 0;
			startVolume = thisAudioSrc.volume;
			targetVolume = 0;
			
			StartCoroutine(Fade());
			destroyOnFadeEnd = _destroy;
		}
		else
		{
			thisAudioSrc.volume = 0;
			if (_destroy)
			{
				DestroyMusic();
			}
		}
	}

	IEnumerator Fade()
	{
		while(percent < 1)
		{
			// Unscaled time keeps fading while the game is paused with timeScale 0; Lerp clamps
			// percent above 1 to the target volume.
			percent += increment * Time.unscaledDeltaTime;
			thisAudioSrc.volume = Mathf.Lerp(startVolume, targetVolume, percent);
			yield return null;
		}
		// Only a fade down to zero that asked for destruction removes the object.
		if (targetVolume == 0 && destroyOnFadeEnd)
		{
			DestroyMusic();
		}
	}

	void DestroyMusic()
	{
		Destroy(gameObject);
	}
}
