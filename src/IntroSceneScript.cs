using UnityEngine;
using System.Collections;

public class IntroSceneScript : MonoBehaviour
{
	bool allowStart = false;
	public IntroTemp introUI;
	// Use this for initialization
	void Awake()
	{
		// Devices reporting under 650 MB of system memory load textures at half resolution.
		if (SystemInfo.systemMemorySize < 650)
		{
			QualitySettings.masterTextureLimit = 1;
		}
		Application.targetFrameRate = 60;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

	}
	IEnumerator Start()
	{
		// Each manager prefab is instantiated only when no scene object with that exact name
		// exists.
		if (GameObject.Find("GlobalVariables") == null)
		{
			Instantiate(Resources.Load("GlobalVariables") as GameObject);
		}
		if (GameObject.Find("ProfileManager") == null)
		{
			Instantiate(Resources.Load("ProfileManager") as GameObject);
		}
		if (GameObject.Find("QuitManager") == null)
		{
			Instantiate(Resources.Load("QuitManager") as GameObject);
		}

		if (GameObject.Find("SoundManager") == null)
		{
			Instantiate(Resources.Load("SoundManager") as GameObject);
		}
		if (GameObject.Find("LanguageManager") == null)
		{
			Instantiate(Resources.Load("LanguageManager") as GameObject);
		}
		if (GameObject.Find("ZenvirixCMS") == null)
		{
			Instantiate(Resources.Load("ZenvirixCMS") as GameObject);
		}
		introUI.UpdateFillBar(0f);
		// Keeps the intro on screen for 3.2 seconds before scene 1 starts loading.
		yield return new WaitForSeconds(3.2f);
		AsyncOperation async = Application.LoadLevelAsync(1);
		allowStart = false;
		// With activation held back, Unity stops the reported progress at 0.9, so the loop below
		// tests for 0.9 rather than 1.
		async.allowSceneActivation = false;
		ProfileManager.previousScene = "IntroScene";

		// The loop exits only after loading reaches 0.9 and AllowMapStart has set allowStart.
		do
		{
			introUI.UpdateFillBar(async.progress);
			yield return null;
		} while (async.progress < 0.9f || !allowStart);
		introUI.UpdateFillBar(1f);
		yield return new WaitForSeconds(0.5f);
		introUI.IntroOut();
		async.allowSceneActivation = true;
		PreviewLabs.PlayerPrefs.SetString("ShowStart", "true");
		PreviewLabs.PlayerPrefs.Flush();
	}
	/// <summary>
	/// Releases the loading loop in Start; it does nothing visible if Start's coroutine is not
	/// waiting.
	/// </summary>
	public void AllowMapStart()
	{
		if (!allowStart)
		{
			allowStart = true;
		}
		GlobalVariables.showAddWhenShowMap = false;

	}
}
