/*
 * Bridges the game and a native Android activity. Public methods call Java methods by name on
 * Unity's current activity, and the private string handlers receive the native side's replies as
 * messages addressed to this object by name. Replies set static ready flags and a logged status
 * text, and they reach into the scene to toggle the energy popup's video button or add energy.
 * PriceInApp stores store prices in shared globals. InAppPurchased grants gems, records analytics
 * and sets the ad-removal flag that StartCMSAction checks before showing ads.
 */
using System;
using System.Globalization;
using PreviewLabs;
using UnityEngine;
using UnityEngine.UI;
using PlayerPrefs = PreviewLabs.PlayerPrefs;


//! @ingroup group_ExtraScripts
//! \anchor ZenvirixCMS
//! \brief  Calls native android java plugin
//! 
//! Methods inside script are calling methods in plugin. Parameters are sent from plugin to Unity with messages.

[RequireComponent(typeof (Zenvirix.Input))] 
public class ZenvirixCMS : MonoBehaviour {
	/// <summary>
	/// When true, Awake keeps this object across scene loads, so native replies still reach it
	/// after a scene change.
	/// </summary>
	public bool transferObjectsBetweenScenes = true;
  
    //! Instance of script (Singleton)
    private static ZenvirixCMS instance = null;

    /// <summary>
    /// Looks up the first instance in the scene on first access and caches it. It returns null if
    /// none exists and never creates one.
    /// </summary>
    public static ZenvirixCMS Instance
    {
        get
        {
			if(instance == null)
            {
                instance = FindObjectOfType(typeof(ZenvirixCMS)) as ZenvirixCMS;
            }

            return instance;
        }
    }
	
	private string statusText;    //!<  Text about current status; (can be used if need to debug current status in runtime)
	private string optionID;
	private string fieldID;

	/// <summary>
	/// These are static so other scripts can read readiness without a reference. Only the reply
	/// handlers below assign them.
	/// </summary>
	public static bool cmsReady = false;
	public static bool bannerReady = false;
	
	private void Awake()
	{
		// Renames the object to its class name, because native messages find their target object
		// by name.
		gameObject.name = GetType().Name;
		
		if(transferObjectsBetweenScenes)
			DontDestroyOnLoad(this.gameObject);
	}
	
	// Use this for initialization
	private void Start()
	{		
				
	}
	
	private void Logger(string text)
    {
        Debug.Log(text);
    }
	
	
	// method that sends message if CMS is ready or not
	private void onCMSReady(string msg)
	{
		// A reply other than "true" or "false" leaves cmsReady and statusText unchanged, so the
		// previous status is logged again.
		switch (msg)
		{
		case "true":	
			cmsReady = true;
			statusText = "CMS je inicijalizovan :)";
			break;
		case "false":
			statusText = "Doslo je do greske, CMS jos uvek nije inicijalizovan!";
			cmsReady = false;
			break;
		}
		Logger(statusText);
	}

	public void TurnOffUserInteraction()
	{
		Logger("TurnOffUserInteraction");
		Zenvirix.Input.TurnOffUserInteraction();
	}

	public void TurnOnUserInteraction()
	{
		Logger("TurnOnUserInteraction");
		Zenvirix.Input.TurnOnUserInteraction();
	}
	
	// method which get value from player profile after typing method GetValueFromServer
	private void ValueFromServer(string msg)
	{
		// Expects option, field and value joined by '#'. Fewer than three parts throws
		// IndexOutOfRangeException, and a value that itself contains '#' is cut at that character.
		string[] splitArray = msg.Split(char.Parse("#"));
		string option = splitArray[0];
		string field = splitArray[1];
		string value = splitArray[2];
		statusText = "Procitana vrednost za option:" + option + " i field:" + field + " sa servera je: " + value;
		
		switch(field)
		{
			case "dailyReward":
				break;
			case "facebookPostReward":
				break;
		}
		
		Logger(statusText);
	}
	
	private void BannerAlert(string message)
	{
		// Only "Ready" sets bannerReady, and "Unavailable" leaves it as it was, so once true it
		// stays true.
		switch (message)
		{
			case "Ready":
				statusText = "Banner ready!";
				bannerReady = true;
				break;
			case "Unavailable":
				statusText = "Banner unavailable!";
				break;
		}

		Logger(statusText);
	}

	private void RewardFinished(string amount)
	{
		string msgResult = string.Empty;

		// An empty amount skips the reward. A non-empty amount must parse as an integer, or
		// int.Parse throws before anything is logged.
		if(amount != string.Empty)
		{
			// The energy popup sits under a differently named canvas on the map scene than on
			// other scenes, so the lookup path depends on the loaded scene. If an object is
			// missing, the chained calls throw NullReferenceException.
			if(Application.loadedLevelName == "MapScene")
			{
				GameObject.Find("Canvas").transform.FindChild("PopUpEnergy").GetComponent<PopUpEnergyScript>().AddEnergy(int.Parse(amount));
			}
			else
			{
				GameObject.Find("GameSceneCanvas").transform.FindChild("PopUpEnergy").GetComponent<PopUpEnergyScript>().AddEnergy(int.Parse(amount));
			}
			
			msgResult = "Nagrade : " + amount;
		}
		
		statusText = "Reward finnished " + msgResult;
		Logger(statusText);
	}
	
	private void isActionLoadedResult(string fullMessage)
	{
		// Expects a result and an action name joined by '#'. For example, "Ready#Reward" shows the
		// popup's watch-video button and "NotReady#Reward" hides it, while other actions only
		// change the status. Any other result logs the previous status.
		string[] splitArray = fullMessage.Split(char.Parse("#"));
		string result = splitArray[0];
		string actionName = splitArray[1];

		switch (result)
		{
			case "Ready":
				if(splitArray[1] == "Reward")
				{
					if(Application.loadedLevelName == "MapScene")
					{
						GameObject.Find("Canvas").transform.FindChild("PopUpEnergy").GetComponent<PopUpEnergyScript>().watchVideo.SetActive(true);
					}
					else
					{
						GameObject.Find("GameSceneCanvas").transform.FindChild("PopUpEnergy").GetComponent<PopUpEnergyScript>().watchVideo.SetActive(true);
					}
				}
				statusText = "Action sa imenom: " + actionName + " je dostupan";
				break;
			case "NotReady":
				statusText = "Action sa imenom: " + actionName + " nije dostupan";
				if(splitArray[1] == "Reward")
				{
					if(Application.loadedLevelName == "MapScene")
					{
						GameObject.Find("Canvas").transform.FindChild("PopUpEnergy").GetComponent<PopUpEnergyScript>().watchVideo.SetActive(false);
					}
					else
					{
						GameObject.Find("GameSceneCanvas").transform.FindChild("PopUpEnergy").GetComponent<PopUpEnergyScript>().watchVideo.SetActive(false);
					}
				}
				break;
		}

		Logger(statusText);
	}
	
	
	private void CurrentTime(string date)
	{
		// The server time must match day.month.year with 24-hour time exactly, or ParseExact
		// throws FormatException. The invariant culture keeps parsing independent of the device
		// locale.
		DateTime mainDate = DateTime.ParseExact(date, "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
		statusText = "Trenutno vreme na serveru je: " + mainDate.ToString();
		Logger(statusText);		
	}
	
	
	
	// method which shows banner 
	public void ShowBanner(string actionName)
	{
		statusText = "Kliknut je ShowBanner";
		Logger(statusText);
		try
		{
			// Every native call here follows this pattern. It fetches the current activity from
			// Unity's player class, invokes a Java method by name, and disposes both handles
			// through using. Any exception is caught and only logged, so callers never learn that
			// a call failed.
			using (AndroidJavaClass clsUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using (AndroidJavaObject objActivity = clsUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					objActivity.Call("showBanner",  actionName);
				}
			}
		}
		catch
		{
			Logger("Error Contacting Android!");
		}
	}
	
	// method which hide banner 
	public void HideBanner()
	{
		statusText = "Kliknut je HideBanner";
		Logger(statusText);
		try
		{
			using (AndroidJavaClass clsUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using (AndroidJavaObject objActivity = clsUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					objActivity.Call("hideBanner");
				}
			}
		}
		catch
		{
			Logger("Error Contacting Android!");
		}
	}
	
	// method which call webservice that gets current time from server 
	public void GetCurrentTimeFromServer()
	{
		statusText = "Kliknuto je GetCurrentTimeFromServer";
		Logger(statusText);
		try
		{
			using (AndroidJavaClass clsUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using (AndroidJavaObject objActivity = clsUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					objActivity.Call("getCurrentTimeFromServer");
				}
			}
		}
		catch
		{
			Logger("Error Contacting Android!");
		}
	}



	public void StartCMSAction( string actionName )
	{
		// removeAds is true when no RemoveAds key is stored; only the keys' presence is checked,
		// not their values. Ads start only with no RemoveAds key and a StartAds key present, while
		// "Reward" and "Exit" actions always go through.
		bool removeAds = !PlayerPrefs.HasKey("RemoveAds");
		bool startAds = PlayerPrefs.HasKey("StartAds");
		if( (removeAds && startAds) || actionName=="Reward" || actionName=="Exit" )
		{
			statusText = "Kliknut je StartCMSAction za " + actionName;
			Logger(statusText);
			try
			{
				using (AndroidJavaClass clsUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
				{
					using (AndroidJavaObject objActivity = clsUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
					{
						objActivity.Call("startAction",  actionName);
					}
				}
			}
			catch
			{
				Logger("Error Contacting Android!");
			}
		}
	}
	
	// method which check if action (interstitial or video ad) is loaded 
	public void IsActionLoaded(string actionName)
	{
		// A null actionName throws at ToString here, outside the try, so that exception is not
		// caught.
		statusText = "Kliknut je isActionLoaded za ID " + actionName.ToString();
		Logger(statusText);
		try
		{
			using (AndroidJavaClass clsUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using (AndroidJavaObject objActivity = clsUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					objActivity.Call("isActionLoaded",  actionName.ToString());
				}
			}
		}
		catch
		{
			Logger("Error Contacting Android!");
		}
	}
	
	
	// method which gets value from server
	public void GetValueFromServer(string optionName, string valueName)
	{
		statusText = "Kliknut je GetValueFromServer sa optionName-om: : " + optionName.ToString() + " valueName-om: " + valueName.ToString();
		Logger(statusText);
		try
		{
			using (AndroidJavaClass clsUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using (AndroidJavaObject objActivity = clsUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					objActivity.Call("getValue",  optionName, valueName);
				}
			}
		}
		catch
		{
			Logger("Error Contacting Android!");
		}
	}
	
	public void RemoveADs()
	{
	}
	
	// DEPRECATED
	[Obsolete]
	private void VideoADAlert(string message)
	{
		switch (message)
		{
			case "Ready":
				statusText = "VIDEO IS READY";
				break;
			case "NotReady":
				statusText = "VIDEO IS NOT READY";
				statusText = "Video nije dostupan";
				break;
			case "Started":
				statusText = "VIDEO AD STARTED";
				break;
			case "Ended":
				statusText = "VIDEO AD ENDED";
				break;			
			case "Reward":
				statusText = "Dobio si nagradu od XXX coin-a";
				break;
		}
		Logger(statusText);
	}
	
	// DEPRECATED
	[Obsolete]
	private void InterstitialStatus(string fullMessage)
	{
		// Needs at least two '#'-separated parts. The ID only ends up in the status text.
		string[] splitArray = fullMessage.Split(char.Parse("#"));
		string result = splitArray[0];
		string interstitialID = splitArray[1];

		switch (result)
		{
			case "Ready":
				statusText = "Interstitial sa ID-jem: " + interstitialID + " je dostupan";
				break;
			case "NotReady":
				statusText = "Interstitial sa ID-jem: " + interstitialID + " nije dostupan";
				break;
		}

		Logger(statusText);
	}

	// DEPRECATED
	[Obsolete]
	private void ReturnedValueFromServer(string msg)
	{
		// Reads the value first, then option and field, which is the reverse of ValueFromServer's
		// order. Only the listed option and field pairs change statusText, and nothing is logged.
		string[] splitArray = msg.Split(char.Parse("#"));
		string value = splitArray[0];
		string option = splitArray[1];
		string field = splitArray[2];
		
		switch(option)
		{
			case "10":
				
				switch(field)
				{
					case "83":

									statusText = "Procitana vrednost 1 sa servera je: " + value + " , za optionID: " + option + " , za fieldID: " + field;

						break;
					case "102":
									statusText = "Procitana vrednost 2 sa servera je: " + value + " , za optionID: " + option + " , za fieldID: " + field;

						break;
				}
				break;
			case "12":
				switch(field)
				{
					case "100":
						statusText = value + " , optionID: " + option + " , fieldID: " + field;
						break;
				}
				break;
		}
	}

	
	
	// DEPRECATED
	[Obsolete]
	public void ShowBanner(int ID)
	{
		statusText = "Kliknut je ShowBanner";
		try
		{
			using (AndroidJavaClass clsUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using (AndroidJavaObject objActivity = clsUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					// The ID is not forwarded; the native method is called with no arguments.
					objActivity.Call("showBanner");
				}
			}
		}
		catch
		{
			Logger("Error Contacting Android!");
		}
	}
	
	// DEPRECATED
	[Obsolete]
	public void SetOptionID(int option_ID)
	{
		// Both IDs are stored as strings for the parameterless GetValueFromServer. Until both
		// setters have run, that method hits a null field at ToString inside its try, and the
		// exception is caught and logged.
		optionID = option_ID.ToString();
	}
	
	// DEPRECATED
	[Obsolete]
	public void SetFieldID(int field_ID)
	{
		fieldID = field_ID.ToString();
	}
	
	// DEPRECATED
	[Obsolete]
	public void ShowVideoAd(int ID)
	{
	}
	
	// DEPRECATED
	[Obsolete]
	public void IsVideoReady(int ID)
	{
		statusText = "Kliknut je isVideoReady za ID " + ID.ToString();
		try
		{
			using (AndroidJavaClass clsUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using (AndroidJavaObject objActivity = clsUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					objActivity.Call("isVideoReady", ID.ToString());
				}
			}
		}
		catch
		{
			Logger("Error Contacting Android!");
		}
	}
	
	// DEPRECATED
	[Obsolete]
	public void IsInterstitialReady(int ID)
	{
		statusText = "Kliknut je IsInterstitialReady za ID " + ID.ToString();
		try
		{
			using (AndroidJavaClass clsUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using (AndroidJavaObject objActivity = clsUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					objActivity.Call("IsInterstitialReady", ID.ToString());
				}
			}
		}
		catch
		{
			Logger("Error Contacting Android!");
		}
	}
	
	// DEPRECATED
	[Obsolete]
	public void GetValueFromServerWithValues(int option_ID, int field_ID)
	{
		statusText = "Kliknut je GetValueFromServer sa optionID-jem: " + option_ID.ToString() + " , i fieldID-jem: " + field_ID.ToString();
		try
		{
			using (AndroidJavaClass clsUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using (AndroidJavaObject objActivity = clsUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					objActivity.Call("getValueFromServer", option_ID.ToString(),field_ID.ToString());
				}
			}
		}
		catch
		{
			Logger("Error Contacting Android!");
		}
	}
	
	// DEPRECATED
	[Obsolete]
	public void GetValueFromServer()
	{
		statusText = "Kliknut je GetValueFromServer sa optionID-jem: " + optionID + " , i fieldID-jem: " + fieldID;
		try
		{
			using (AndroidJavaClass clsUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using (AndroidJavaObject objActivity = clsUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					objActivity.Call("getValueFromServer", optionID.ToString(),fieldID.ToString());
				}
			}
		}
		catch
		{
			Logger("Error Contacting Android!");
		}
	}
	
	// DEPRECATED
	[Obsolete]
	public void ShowZenvirixCMSInterstial(int ID)
	{
		statusText = "Kliknut je ShowInterstial/VideoAd sa ID-jem: " + ID.ToString();
		try
		{
			using (AndroidJavaClass clsUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using (AndroidJavaObject objActivity = clsUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					objActivity.Call("ShowZenvirixCMSInterstitial",ID.ToString());
				}
			}
		}
		catch
		{
			Logger("Error Contacting Android!");
		}
	}

	public void PriceInApp(string message)
	{
		// Expects a pack tag and a price string joined by '#'. For example, "medium#0.99" stores
		// "0.99" both as the medium pack price and in gemsCost[1].
		string[] splitArray = message.Split(new string[]{"#"}, StringSplitOptions.None);

		int priceIndex = 0;

		switch (splitArray[0])
		{
			case "small":
				GlobalVariables.smallCoinPackPrice = splitArray[1];
				priceIndex = 0;
				break;
			case "medium":
				GlobalVariables.mediumCoinPackPrice = splitArray[1];
				priceIndex = 1;
				break;
			case "large":
				GlobalVariables.largeCoinPackPrice = splitArray[1];
				priceIndex = 2;
				break;
			case "mega":
				GlobalVariables.megaCoinPackPrice = splitArray[1];
				priceIndex = 3;
				break;
			case "giga":
				GlobalVariables.gigaCoinPackPrice = splitArray[1];
				priceIndex = 4;
				break;
			case "tera":
				GlobalVariables.teraCoinPackPrice = splitArray[1];
				priceIndex = 5;
				break;
		}
		// gemsCost is indexed in pack order, from small at 0 through tera at 5.
		GlobalVariables.gemsCost[priceIndex] = splitArray[1];
	}

	public void InAppPurchased(string message)
	{
		// These defaults apply when the message matches no pack: 10 gems are still granted and 200
		// is reported to analytics.
		int gemsForInApp = 10;
		int gemsForAnalytics = 200;
		string priceForAnalytics = string.Empty;

		switch(message)
		{
			case "small":
				gemsForAnalytics = 200;
				priceForAnalytics = GlobalVariables.smallCoinPackPrice;
				gemsForInApp = 10;
				break;
			case "medium":
				gemsForAnalytics = 500;
				priceForAnalytics = GlobalVariables.mediumCoinPackPrice;
				gemsForInApp = 30;
				break;
			case "large":
				gemsForAnalytics = 1000;
				priceForAnalytics = GlobalVariables.largeCoinPackPrice;
				gemsForInApp = 65;
				// Packs from large upward store RemoveAds. From then on StartCMSAction finds the
				// key and runs only "Reward" and "Exit" actions.
				PlayerPrefs.SetBool("RemoveAds", true);
				break;
			case "mega":
				gemsForAnalytics = 2000;
				priceForAnalytics = GlobalVariables.gigaCoinPackPrice;
				gemsForInApp = 140;
				PlayerPrefs.SetBool("RemoveAds", true);
				break;
			case "giga":
				gemsForAnalytics = 5000;
				priceForAnalytics = GlobalVariables.megaCoinPackPrice;
				gemsForInApp = 400;
				PlayerPrefs.SetBool("RemoveAds", true);
				break;
			case "tera":
				gemsForAnalytics = 1000;
				priceForAnalytics = GlobalVariables.teraCoinPackPrice;
				gemsForInApp = 1000;
				PlayerPrefs.SetBool("RemoveAds", true);
				break;
		}
		
		ProfileManager.AddDiamonds(gemsForInApp);
		
		// The FirstPurchases flag makes the level event fire once: the first purchase sends the
		// player's maximum level, and later purchases skip it.
		if (PlayerPrefs.GetInt("FirstPurchases") != 1) {
            PlayerPrefs.SetInt("FirstPurchases", 1);
            AnalyticsManager.Instance.CustomEvent("FirstInApp", (float)ProfileManager.maxLevel);
        }



        // Each purchase sends a resource event with the granted gem count and a business event
        // with the per-pack analytics value, both tagged with the pack message.
        AnalyticsManager.Instance.ResourceEvent((float)gemsForInApp, "Gems", "Purchase", message);
        AnalyticsManager.Instance.BusinessEvent("USD", gemsForAnalytics, "Gems", message, string.Empty, string.Empty, string.Empty);

	}
}
