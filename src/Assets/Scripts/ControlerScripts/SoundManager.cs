/*
 * Holds game-wide sound and music settings in static fields, saves them to PlayerPrefs and binds
 * them to the options window's sliders and toggles. Awake loads saved values or writes defaults.
 * InitializeOptionSoundSettings must run once the options window exists, because it finds the
 * control holders by name, pushes the current state into them and, on first binding, attaches
 * listeners. Slider moves go to SetSoundVolume or SetMusicVolume, which flip the on flag when the
 * volume crosses zero. Toggles go through SoundToggleChange or MusicToggleChange, which store or
 * restore the old volume by writing the slider, and that write feeds back into the volume setters.
 * Music players learn of changes through the three static events.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using PreviewLabs;
using System;

public class SoundManager : MonoBehaviour
{
	#region Static props

	/// <summary>
	/// Static, so these values outlive scene changes and are shared by every instance; the
	/// initializers apply until Awake reads PlayerPrefs.
	/// </summary>
	private static bool soundOn = true;

	public static bool SoundOn
	{
		get	{
			return soundOn;
		}
	}

	private static bool musicOn = true;

	public static bool MusicOn
	{
		get	{
			return musicOn;
		}
	}

	private static float soundVolume = 1.0f;

	public static float SoundVolume
	{
		get	{
			return soundVolume;
		}
	}

	private static float musicVolume = 1.0f;

	public static float MusicVolume
	{
		get	{
			return musicVolume;
		}
	}

	/// <summary>
	/// True once the current controls already have listeners, so a repeat initialization does not
	/// attach a second set.
	/// </summary>
	private bool skipAddingListeners = false;

	#endregion

	#region EventHandlers

	public static event EventHandler MusicStop;
	public static event EventHandler MusicPlay;
	public static event EventHandler MusicChange;

	#endregion

	#region Public props

	/// <summary>
	/// Set to the most recent instance in Awake.
	/// </summary>
	public static SoundManager activeObject = null;

	#endregion

	#region Private props

	private Toggle soundToggle;
	private Toggle musicToggle;
	private Scrollbar soundSlider;
	private Scrollbar musicSlider;

	#endregion

	#region Unity methods

	void Awake ()
	{
		name = GetType().ToString();

		activeObject = this;

		DontDestroyOnLoad(gameObject);

		// Only soundOn is checked; the other three keys are read without their own check, and
		// PlayerPrefs returns 0 for any that are missing.
		if (PlayerPrefs.HasKey("soundOn"))
		{
			soundOn = PlayerPrefs.GetInt("soundOn")==1?true:false;
			musicOn = PlayerPrefs.GetInt("musicOn")==1?true:false;
			soundVolume = PlayerPrefs.GetFloat("soundVolume");
			musicVolume = PlayerPrefs.GetFloat("musicVolume");
			// The listener volume scales all audio, but music sources set ignoreListenerVolume and
			// follow MusicVolume instead.
			AudioListener.volume = soundVolume;
		}
		else
		{
			PlayerPrefs.SetInt("soundOn",1); //1==true == Default Value
			PlayerPrefs.SetInt("musicOn",1);
			PlayerPrefs.SetFloat("soundVolume",1.0f);
			PlayerPrefs.SetFloat("musicVolume",1.0f);
			// The defaults are saved, but the static fields keep their initializer values, which
			// match them.
			ProfileManager.SaveAtEndOfFrame();
		}
	}		

	#endregion
	
	#region Private methods

	/// <summary>
	/// Slider callback. A drag to 0 switches sound off, which saves an old volume of 0. A drag
	/// above 0 while off switches it on and first deletes the stored old volume, so
	/// SoundToggleChange leaves the slider where the user put it.
	/// </summary>
	private void SetSoundVolume (float val)
	{
		soundVolume = val;

		PlayerPrefs.SetFloat("soundVolume", soundVolume);
		ProfileManager.SaveAtEndOfFrame();

		AudioListener.volume = soundVolume;

		if (soundOn)
		{
			if (val==0.0f) 
			{
				SoundToggleChange(false);
				PlayerPrefs.SetInt("soundOn",soundOn?1:0);
				ProfileManager.SaveAtEndOfFrame();
			}
		}
		else
		{
			if (val>0.0f) 
			{
				PlayerPrefs.DeleteKey("soundVolumeOld");
				SoundToggleChange(true);
				PlayerPrefs.SetInt("soundOn",soundOn?1:0);
				ProfileManager.SaveAtEndOfFrame();
			}
		}

	}

	private void SetMusicVolume (float val)
	{

		musicVolume = val;

		PlayerPrefs.SetFloat("musicVolume", musicVolume);
		ProfileManager.SaveAtEndOfFrame();

		if (MusicStop != null)
		{
			// Listening music players reread MusicVolume and apply it.
			MusicChange(null, null);
		}

		if (musicOn)
		{
			if (val==0.0f) 
			{
				MusicToggleChange(false);
				PlayerPrefs.SetInt("musicOn",musicOn?1:0);
				ProfileManager.SaveAtEndOfFrame();
			}
		}
		else
		{
			if (val>0.0f) 
			{
				PlayerPrefs.DeleteKey("musicVolumeOld");
				MusicToggleChange(true);
				PlayerPrefs.SetInt("musicOn",musicOn?1:0);
				ProfileManager.SaveAtEndOfFrame();
			}
		}	
	}

	private void SoundToggle()
	{
		SoundToggleChange(!soundOn);
	}

	/// <summary>
	/// Switching on restores the saved volume through the slider, which calls SetSoundVolume. A
	/// saved 0 is raised to 0.1 so sound does not stay silent after being switched on. Switching
	/// off saves the current volume and then zeroes the slider; its callback stores volume 0 but
	/// does not toggle again, since soundOn is already false.
	/// </summary>
	private void SoundToggleChange(bool val)
	{
		soundOn = val;

		PlayerPrefs.SetInt("soundOn", soundOn?1:0);
		ProfileManager.SaveAtEndOfFrame();

		if (soundOn)
		{
			if (PlayerPrefs.HasKey("soundVolumeOld"))
			{
				soundSlider.value = PlayerPrefs.GetFloat("soundVolumeOld");

				if (soundSlider.value==0) soundSlider.value = 0.1f;
			}
		}
		else
		{
			PlayerPrefs.SetFloat("soundVolumeOld", soundVolume);
			ProfileManager.SaveAtEndOfFrame();

			soundSlider.value = 0;
		}

		// The toggle is inverted: isOn true means muted.
		soundToggle.isOn = !soundOn;
	}

	private void MusicToggle()
	{
		MusicToggleChange(!musicOn);
	}	
	
	private void MusicToggleChange(bool val)
	{
		musicOn = val;

		PlayerPrefs.SetInt("musicOn", musicOn?1:0);
		ProfileManager.SaveAtEndOfFrame();

		if (musicOn)
		{
			if (MusicStop != null)
			{
				// Players resume before the slider is restored, so the restored value then reaches
				// them through MusicChange.
				MusicPlay(null, null);
			}

			if (PlayerPrefs.HasKey("musicVolumeOld"))
			{
				musicSlider.value = PlayerPrefs.GetFloat("musicVolumeOld");
				if (musicSlider.value==0) musicSlider.value = 0.1f;
			}
		}
		else
		{
			if (MusicStop != null)
			{
				MusicStop(null, null);
			}
			
			PlayerPrefs.SetFloat("musicVolumeOld", musicVolume);
			ProfileManager.SaveAtEndOfFrame();

			musicSlider.value = 0;
		}
		
		musicToggle.isOn = !musicOn;
	}

	#endregion

	#region Public methods

	/// <summary>
	/// Controls are looked up only while soundSlider is null, which is the case on the first call
	/// and after the bound window's slider has been destroyed. Later calls only resync the
	/// displayed values.
	/// </summary>
	public void InitializeOptionSoundSettings()
	{
		//Find references to the new window if they are null because both the toggles have their references set
		//and if they are not null then just pass 

		if(soundSlider==null)
		{
			skipAddingListeners=false;
			GameObject soundHolder = GameObject.Find("SoundHolder");
			
			if (soundHolder != null) 
			{
				soundSlider = soundHolder.GetComponentInChildren<Scrollbar>();
				soundToggle = soundHolder.GetComponentInChildren<Toggle>();
			}
			
			GameObject musicHolder = GameObject.Find("MusicHolder");
			
			if (musicHolder != null) 
			{
				musicSlider = musicHolder.GetComponentInChildren<Scrollbar>();
				musicToggle = musicHolder.GetComponentInChildren<Toggle>();
			}
		}
		else
		{
			skipAddingListeners=true;
		}
			
			if (soundToggle != null)
			{
				soundToggle.isOn = !soundOn;
			}
			
			if (musicToggle != null)
			{
				musicToggle.isOn = !musicOn;
			}

			// On first binding these writes come before listeners are attached, so they do not
			// call back into the volume setters.
			if (soundSlider)
			{	
				if (soundOn){ 
					soundSlider.value = soundVolume;
				}
				else { 
					soundSlider.value = 0;
				}
			}
			
			if (musicSlider)
			{
				if (musicOn && musicSlider != null) 
				{
					musicSlider.value = musicVolume;
				}
				else { 
					musicSlider.value = 0;
				}
			}
		
		// A toggle listener acts only when the new isOn equals the on flag, which is what a user
		// click produces. Code that sets isOn to the opposite of the flag is ignored, so there is
		// no loop.
		if(!skipAddingListeners)
		{
			if (soundSlider)
			{
				soundSlider.onValueChanged.AddListener(SetSoundVolume);
				soundToggle.onValueChanged.AddListener(delegate(bool off) { if (off == soundOn) SoundToggle(); });
			}
			
			if (musicSlider)
			{
				musicSlider.onValueChanged.AddListener(SetMusicVolume);
				musicToggle.onValueChanged.AddListener(delegate(bool off) { if (off == musicOn) MusicToggle(); });
			}
		}
	}

	#endregion
}
