/*
 * Initialises the FB SDK on Awake if needed and activates the app, either directly or from the
 * init callback.
 */
using UnityEngine;
using Facebook.Unity;

public class FacebookInit : MonoBehaviour 
{
	void Awake()
	{
		if (!FB.IsInitialized)
		{
			// Initialize the Facebook SDK
			FB.Init(InitCallback);
		}
		else
		{
			FB.ActivateApp();
		}
	}
	
	private void InitCallback ()
	{
		if (FB.IsInitialized)
		{
			FB.ActivateApp();
		}
		else
		{
			Debug.Log("Failed to Initialize the Facebook SDK");
		}
	}
}
