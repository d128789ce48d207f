/*
 * Keeps this music object across scene loads and fades its AudioSource volume linearly over a
 * given time, fading in to SoundManager.MusicVolume on Awake. A fade out that reaches zero
 * destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class MusicFade : MonoBehaviour 
{
	private AudioSource thisAudioSrc;
	private float startVolume;
	private float targetVolume;
	private float increment;
	private float percent = 0.0f;

	public float awakeFadeInTime;



	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		thisAudioSrc = GetComponent<AudioSource>();
        FadeIn(awakeFadeInTime);
	}


	public void FadeIn(float _time)
	{
		if (_time > 0)
		{
			increment = 1f / _time;
			percent = 0f;
			startVolume = 0f;
			targetVolume = SoundManager.MusicVolume;
			StartCoroutine(Fade());
		}
		else
		{
			thisAudioSrc.volume = SoundManager.MusicVolume;
		}
	}

	public void FadeOut(float _time)
	{
		if (_time > 0)
		{
			increment = 1f / _time;
			percent = 0f;
			startVolume = thisAudioSrc.volume;
			targetVolume = 0f;
			StartCoroutine(Fade());
		}
	}


	IEnumerator Fade()
	{
		while (percent < 1f)
		{
			// Unscaled time keeps fades running while timeScale is zero; for example, a 2 second
			// fade adds 0.5 to percent each second.
			percent += increment * Time.unscaledDeltaTime;
			thisAudioSrc.volume = Mathf.Lerp(startVolume, targetVolume, percent);
			yield return null;
		}

		if (targetVolume == 0f)
		{
			DestroyMusic();
		}
	}

	void DestroyMusic()
	{
		Destroy(gameObject);
	}
}
