/*
 * Keeps the player's profile in static fields on one persistent object and mirrors them into
 * PreviewLabs.PlayerPrefs keys. Awake builds the character table from text assets, then restores
 * saved values or, when there are none or reading throws, writes the in-memory values out. Each
 * Save method sets its keys and raises mustSave, and LateUpdate flushes once when that flag is
 * set, so many writes in one frame cost one flush. AP refills over time: curTime marks the start
 * of the current refill interval, and CheckAP turns whole elapsed intervals into AP while below
 * maxAP. Facebook login and its Graph callback fill the face fields and save them.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Globalization;
using Facebook.Unity;

public class ProfileManager : MonoBehaviour {

	/// <summary>
	/// One AP is regained per elapsed interval; CheckAP and LateUpdate both compare elapsed time
	/// against this value.
	/// </summary>
	public static TimeSpan intervalForAP = TimeSpan.FromMinutes (10.0f);

	/// <summary>
	/// LateUpdate only recomputes the counter once thisMoment passes this mark, which it pushes one
	/// second ahead each time, so the work runs about once per second.
	/// </summary>
	private static DateTime oldMoment;
	/// <summary>
	/// Time elapsed since curTime within the current refill interval.
	/// </summary>
	public static TimeSpan counterAP;

	public static int maxAP = 20;
	public static int curAP = 20;
	/// <summary>
	/// The "now" used by CheckAP and subtractAP; it is refreshed in Start only when AP is below
	/// max, and in every LateUpdate.
	/// </summary>
	private static DateTime thisMoment = DateTime.Now;
	public static DateTime curTime = DateTime.Now;
	public static bool showCounter = false;

	public static int evo1 = 0; //coins
	public static int evo2 = 8; //diamonds
	public static int numberOfChars = 15;
	public static int maxLevel = 1;
	public static int curLevel = -1;
	public static string curLevelID = "-1";
	public static int curLevelScore = 0;
	public static int lotteryModifier = 1;
	public static int curLevelLotteryModifier = 1;
	public static bool levelWon = false;
	public static string previousScene = string.Empty;
	public static CharacterClass[] characters;
	public static int[] usedChars;
	public static byte starsNumber;
	public static int characterToUnlock;
	public static int curLevelEnergyCost;
	public static bool bonusEnabled;
	/// <summary>
	/// Pending-flush flag, consumed and cleared by LateUpdate.
	/// </summary>
	private static bool mustSave;
	public static bool hideAds = false;
	public static bool hideRate = false;
	public static bool showedCommingSoon = false;
	public static GameObject[] preparedCharacterObjects;
	public static ProfileManager activeObject;
	
	public static Transform activeTransform;

	public static int[] achivments;

	public static bool faceDone = false;
	public static string faceID = " ";
	public static string faceGender = " ";
	public static int faceBirth = 0;

	public static int helpText = 0;

	public static bool allowCharacterGrow = false;

	public static int lastLevelMusic = -1;

	/// <summary>
	/// Order matters: characters must exist before LoadCharacters writes into them, and achivments
	/// must be allocated before the load loop fills it.
	/// </summary>
	void Awake () {
		activeObject = this;
		activeTransform = transform;
		name = GetType().ToString();
		DontDestroyOnLoad (gameObject);

		characters = new CharacterClass[numberOfChars];
		InitialiseCharacters ();

		usedChars = new int[6];
		preparedCharacterObjects = new GameObject[6];
		for (int i = 0; i < usedChars.Length; i++) {
			// -1 is also the value LoadUsedCharacters writes for a slot it cannot parse.
			usedChars [i] = -1;
		}

		achivments = new int[20];

		// These keys stay set until CheckedLevelWon deletes them, so the win is offered again on
		// every start until it is handled; characterToUnlock is set here before LoadCharacters
		// checks it.
		if (PreviewLabs.PlayerPrefs.HasKey ("LevelWon")) { //this part is for the case if app crashes between winning the level and unlocking the character
			levelWon = true;
			curLevel = PreviewLabs.PlayerPrefs.GetInt("LevelWon");
			curLevelScore = PreviewLabs.PlayerPrefs.GetInt("LevelScore");
			characterToUnlock = PreviewLabs.PlayerPrefs.GetInt("CharUnlock");
		}

		// The "maxAP" key serves as the marker that a profile exists; any exception while loading
		// falls through to SaveProfile, which writes back whatever values are in memory at that
		// point, including ones already loaded.
		try {
						if (PreviewLabs.PlayerPrefs.HasKey ("maxAP")) {
								maxAP = PreviewLabs.PlayerPrefs.GetInt ("maxAP");
								curAP = PreviewLabs.PlayerPrefs.GetInt ("curAP");
								// Invariant culture keeps the parse matching SaveCurTime's format
								// whatever the device locale.
								curTime = DateTime.Parse (PreviewLabs.PlayerPrefs.GetString ("curTime"), CultureInfo.InvariantCulture);
								evo1 = PreviewLabs.PlayerPrefs.GetInt ("evo1");
								evo2 = PreviewLabs.PlayerPrefs.GetInt ("evo2");
								LoadCharacters ();
								LoadUsedCharacters ();
								maxLevel = PreviewLabs.PlayerPrefs.GetInt ("maxLevel", 1);
								hideAds = bool.Parse (PreviewLabs.PlayerPrefs.GetString ("hideAds", "false"));
								hideRate = bool.Parse (PreviewLabs.PlayerPrefs.GetString ("hideRate", "false"));
								showedCommingSoon = bool.Parse (PreviewLabs.PlayerPrefs.GetString ("showedCommingSoon", "false"));
								faceDone = PreviewLabs.PlayerPrefs.GetBool("faceDone", false);
								faceID = PreviewLabs.PlayerPrefs.GetString("faceID", string.Empty);
								faceGender = PreviewLabs.PlayerPrefs.GetString("faceGender", string.Empty);
								faceBirth = PreviewLabs.PlayerPrefs.GetInt("faceBirth", 0);
								for (int i = 0; i < achivments.Length; i++) {
									achivments[i] = PreviewLabs.PlayerPrefs.GetInt("Achivment" + i.ToString(), 0);
								}
						} else {
							SaveProfile ();
						}
				} catch {
					SaveProfile();
				}
	}

	/// <summary>
	/// The write and read sides must keep the same line order: maxAP, curAP, curTime, evo1,
	/// maxLevel, then the character pairs; loading copies the result into PlayerPrefs through
	/// SaveProfile.
	/// </summary>
	public static void SaveOrLoadGame (bool _save)//_save = true -> saves the game, false -> load the game
	{
		string charsToSave = string.Empty;//this is for in-game characters stuff that has to be saved
		string targetPath = Application.persistentDataPath + "/Save.txt";
		if(_save == true)//write in document
		{
			for (int i = 0; i < numberOfChars; i++) 
			{
				if(i > 0)
				{
					charsToSave += ",";
				}
				// Each character adds two entries, so two characters give "True,1,False,0", since
				// bool.ToString yields "True"/"False" and bool.Parse reads them back.
				charsToSave = charsToSave + characters[i].charUnlocked + ",";
				charsToSave += characters[i].charLvl;
			}
			using (StreamWriter _toSave = File.CreateText (targetPath)) {
				_toSave.WriteLine (maxAP);
				_toSave.WriteLine (curAP);
				_toSave.WriteLine (curTime.ToString(CultureInfo.InvariantCulture));
				_toSave.WriteLine (evo1);
				_toSave.WriteLine (maxLevel);
				_toSave.WriteLine (charsToSave);
			}
		}
		else if(File.Exists(targetPath))//load from document saved before
		{
			using (StreamReader _toLoad = File.OpenText(targetPath)) {
				maxAP = int.Parse(_toLoad.ReadLine());
				curAP = int.Parse(_toLoad.ReadLine());
				curTime = DateTime.Parse(_toLoad.ReadLine(),CultureInfo.InvariantCulture);
				evo1 = int.Parse(_toLoad.ReadLine());
				maxLevel = int.Parse(_toLoad.ReadLine());
				string _chars = _toLoad.ReadLine();
				string[] _tempChars = _chars.Split(',');
				// Length/2 pairs are read; a shorter line leaves the later characters unchanged.
				for(int i = 0; i < (_tempChars.Length/2); i++)
				{
					characters[i].charUnlocked = bool.Parse(_tempChars[2*i]);
					characters[i].charLvl = int.Parse(_tempChars[2*i+1]);
				}
				characters[0].charUnlocked = true;
				SaveProfile();
			}
		}
	}

	/// <summary>
	/// Example: curTime 25 min ago, curAP 18, maxAP 20: 25&gt;10 leaves 15 and AP 19, 15&gt;10
	/// leaves 5 and AP 20, loop stops, curTime becomes now minus 5 min. Exactly 10 minutes awards
	/// nothing, since the comparison is strict.
	/// </summary>
	void CheckAP() {

		// If the clock moved back before curTime, the interval restarts from now instead of
		// producing a negative span.
		if (thisMoment.CompareTo (curTime) < 0) {
			curTime = thisMoment;
			SaveCurTime ();
		} else {
			TimeSpan passed = thisMoment.Subtract (curTime);
			
			while (passed.CompareTo (intervalForAP) > 0 && curAP < maxAP) {
				passed = passed.Subtract (intervalForAP);
				
				addAP(1);
			}
			curTime = thisMoment.Subtract (passed);
		}
	}

	/// <summary>
	/// When below max, measures the AP regained while the app was closed and reports the difference
	/// to analytics; curAP and curTime are saved on both paths.
	/// </summary>
	void Start () {
        if (curAP < maxAP) {
			int temp = curAP;
			thisMoment = DateTime.Now;
			oldMoment = thisMoment.AddSeconds(1.0f);
			CheckAP();
			temp = curAP - temp;
			AnalyticsManager.Instance.ResourceEvent(temp, "Energy", "Gameplay","Game_Start");
		} else {
			CheckAP ();
			showCounter = false;
		}

        SaveCurAP ();
		SaveCurTime ();
	}

	void LateUpdate () {
		thisMoment = DateTime.Now;

		if (curAP < maxAP) {
			showCounter = true;

			// The counter is recomputed only after CheckAP, because CheckAP moves curTime forward
			// and the old span would exceed the interval.
			if (thisMoment.CompareTo(oldMoment) > 0) {
				oldMoment = thisMoment.AddSeconds(1.0f);
				counterAP = thisMoment.Subtract (curTime);
				if (counterAP.CompareTo(intervalForAP) > 0) {
					int temp = curAP;
					CheckAP();
					counterAP = thisMoment.Subtract (curTime);
					temp = curAP - temp;
					AnalyticsManager.Instance.ResourceEvent(temp, "Energy", "Gameplay","10_Min_Mark");
				}
			}
		}
		// Single flush point for every save request raised since the last frame.
		if (mustSave) {
			mustSave = false;
			PreviewLabs.PlayerPrefs.Flush();
		}
	}

	/// <summary>
	/// Defers the disk write to this object's next LateUpdate.
	/// </summary>
	public static void SaveAtEndOfFrame() {
		mustSave = true;
	}

	/// <summary>
	/// Writes every persisted field; the actual flush happens through mustSave, which the called
	/// methods set.
	/// </summary>
	public static void SaveProfile () {
		PreviewLabs.PlayerPrefs.SetInt ("maxAP", maxAP);
		PreviewLabs.PlayerPrefs.SetInt ("maxLevel", maxLevel);
		SaveCurAP ();
		SaveCurTime ();
		SaveEvo1 ();
		SaveEvo2 ();
		SaveCharacters ();
		SaveUsedCharacters ();
		SaveAchivments ();
		SaveFBStuff ();
	}

	public static void SaveCurAP () {
		PreviewLabs.PlayerPrefs.SetInt ("curAP", curAP);
		mustSave = true;
	}

	public static void SaveCurTime () {
		PreviewLabs.PlayerPrefs.SetString ("curTime", curTime.ToString(CultureInfo.InvariantCulture));
		mustSave = true;
	}

	public static void SaveEvo1 () {
		PreviewLabs.PlayerPrefs.SetInt ("evo1", evo1);
		mustSave = true;
	}

	public static void SaveEvo2 () {
		PreviewLabs.PlayerPrefs.SetInt ("evo2", evo2);
		mustSave = true;
	}

	/// <summary>
	/// The bound of 20 matches the size Awake gives achivments.
	/// </summary>
	public static void SaveAchivments() {
		for (int i = 0; i < 20; i++) {
			PreviewLabs.PlayerPrefs.SetInt("Achivment" + i.ToString(), achivments[i]);
		}
		mustSave = true;
	}

	/// <summary>
	/// curLevel -1 means no level is active, so nothing is recorded. Level index 15 or above sets
	/// StartAds, which QuitManager reads.
	/// </summary>
	public static void LevelWon() {
		if (curLevel != -1) {
			if (curLevel >= 15) {
				PreviewLabs.PlayerPrefs.SetBool("StartAds", true);
			}
			levelWon = true;
			PreviewLabs.PlayerPrefs.SetInt("LevelWon",curLevel);
			PreviewLabs.PlayerPrefs.SetInt("LevelScore",curLevelScore);
			PreviewLabs.PlayerPrefs.SetInt("CharUnlock",characterToUnlock);
			SaveAchivments();

			mustSave = true;
		}
	}
	
	/// <summary>
	/// Counterpart of LevelWon; removing the keys stops Awake from restoring the win again.
	/// </summary>
	public static void CheckedLevelWon() {
		levelWon = false;
		PreviewLabs.PlayerPrefs.DeleteKey("LevelWon");
		PreviewLabs.PlayerPrefs.DeleteKey("LevelScore");
		PreviewLabs.PlayerPrefs.DeleteKey("CharUnlock");
		characterToUnlock = -1;

		mustSave = true;
	}


	/// <summary>
	/// Negative input is treated as its absolute value; a cost larger than curAP fails with no
	/// change. Leaving the full state starts the refill timer: at 20/20, subtracting 5 sets curTime
	/// to thisMoment, so the first AP returns one interval later.
	/// </summary>
	public static bool subtractAP (int value) {
		if (value < 0) value = Math.Abs (value);
		if (curAP - value < 0)
			return false;
		if (curAP >= maxAP && curAP-value < maxAP) {
			curTime = thisMoment;
			oldMoment = thisMoment.AddSeconds(1.0f);
			SaveCurTime();
		}
		curAP -= value;
		SaveCurAP ();

		return true;

	}

	/// <summary>
	/// No cap is applied, so curAP may exceed maxAP; the counter is hidden whenever AP is at or
	/// above max. Always returns true.
	/// </summary>
	public static bool addAP (int value) {
		if (value < 0) value = Math.Abs (value);
		curAP += value;

		if (curAP >= maxAP) {
			showCounter = false;
		}
		
		
		SaveCurAP ();
		return true;
	}

	/// <summary>
	/// Also tops curAP up to the new max: max 20, cur 12, add 5 gives max 25 and addAP(13), so cur
	/// 25.
	/// </summary>
	public static void addMaxAP (int value) {
		maxAP += value;
		PreviewLabs.PlayerPrefs.SetInt("maxAP",maxAP);
		if(curAP < maxAP)
		{
			addAP(maxAP - curAP);
		}
	}

	/// <summary>
	/// Rejects any change that would make the balance negative, leaving it untouched.
	/// </summary>
	public static bool addCoins(int value) {
		if (evo1 + value < 0)
			return false;

		evo1 += value;
		PreviewLabs.PlayerPrefs.SetInt("evo1", evo1);
		mustSave = true;
		return true;
	}

	public static void RemoveAds() {
		hideAds = true;
		// Stored as "True", which Awake reads back with bool.Parse.
		PreviewLabs.PlayerPrefs.SetString("hideAds",hideAds.ToString());
		mustSave = true;
	}

	public static void RemoveRate() {
		hideRate = true;
		PreviewLabs.PlayerPrefs.SetString("hideRate",hideRate.ToString());
		mustSave = true;
	}

	public static void ShowCommingSoon() {
		showedCommingSoon = true;
		PreviewLabs.PlayerPrefs.SetString("showedCommingSoon",showedCommingSoon.ToString());
		mustSave = true;
	}


	private void InitialiseCharacters() {
	
		try {
			for (int i = 0; i < numberOfChars; i++) {
				string content = string.Empty;
				
				if (File.Exists("Assets/Resources/Characters/Character_" + i.ToString() + ".txt")) {
					StreamReader sr = new System.IO.StreamReader("Assets/Resources/Characters/Character_" + i.ToString() + ".txt");
					content = sr.ReadToEnd();
					sr.Close();
				}
				else
				{
					TextAsset textAsset = Resources.Load("Characters/Character_" + i.ToString()) as TextAsset;
					content = textAsset.text;
				}
				string[] lines = content.Split('\n');

				int tempCharMaxLvl = int.Parse(lines[4]);
				characters[i] = new CharacterClass(tempCharMaxLvl);
				characters[i].charMaxLvl = tempCharMaxLvl;
				characters[i].fileName = lines[1];
				characters[i].colorID = int.Parse(lines[2]);
				characters[i].powerUpID = int.Parse(lines[3]);
				// Levels are indexed from 1, so level j reads line j+4.
				for (int j = 1; j < tempCharMaxLvl+1; j++){
					string[] tempChar = lines[(j+4)].Split(',');
					characters[i].charDamage[j] = int.Parse(tempChar[0]);
					characters[i].charEvo1[j] = int.Parse(tempChar[1]);
					characters[i].charEvo2[j] = int.Parse(tempChar[2]);
				}
			}
		}
		catch {Debug.Log("Nesto nije u redu sa character.txt fajlovima");}

	}

	/// <summary>
	/// Reads the pair format SaveCharacters writes; a string with fewer than numberOfChars pairs is
	/// resaved so added characters get entries.
	/// </summary>
	private void LoadCharacters() {

		try {

			string _chars = PreviewLabs.PlayerPrefs.GetString("characters");

			string[] _tempChars = _chars.Split(',');

			for (int i = 0; i < (_tempChars.Length/2); i++)
			{
				characters[i].charUnlocked = bool.Parse(_tempChars[2*i]);
				characters[i].charLvl = int.Parse(_tempChars[2*i+1]);
			}
			characters[0].charUnlocked = true;

			if (_tempChars.Length < numberOfChars * 2)
				SaveCharacters();
		}
		catch {
			SaveCharacters();
		}
		// -1 means no unlock is pending; otherwise the crash-recovered unlock is applied at level
		// 1.
		if (characterToUnlock != -1 && characters[characterToUnlock].charUnlocked == false) {
			characters[characterToUnlock].charUnlocked = true;
			characters[characterToUnlock].charLvl = 1;
			SaveCharacters();
		}
	}

	public static void SaveCharacters() {
		string _charsToSave = string.Empty;//this is for in-game characters stuff that has to be saved

		// Character 0 is always kept unlocked, at least at level 1.
		if (characters[0].charUnlocked == false) {
			characters[0].charUnlocked = true;
			characters[0].charLvl = 1;
		}

		for (int i = 0; i < numberOfChars; i++) 
		{
			if(i > 0)
			{
				_charsToSave += ",";
			}
			_charsToSave = _charsToSave + characters[i].charUnlocked + ",";
			_charsToSave += characters[i].charLvl;
		}

		PreviewLabs.PlayerPrefs.SetString ("characters", _charsToSave);

		mustSave = true;
	}

	/// <summary>
	/// Six comma-separated slots; a missing or unparseable slot becomes -1 and triggers one resave
	/// at the end.
	/// </summary>
	public static void LoadUsedCharacters() {
		bool repeat = false;
		string _chars = PreviewLabs.PlayerPrefs.GetString("usedChars");
		string[] _tempChars = _chars.Split(',');
		
		for (int i = 0; i < 6; i++)
		{	try
			{
				usedChars[i] = int.Parse(_tempChars[i]);
			}
			catch
			{
				usedChars[i] = -1;
				repeat = true;
				Debug.Log("LoadUsedCharacters failed.");
			}
		}
		if (repeat) {
			SaveUsedCharacters();
		}
	}


	
	public static void SaveUsedCharacters () {
		string _charsToSave = string.Empty;//this is for in-game characters stuff that has to be saved
		
		for (int i = 0; i < 6; i++) 
		{
			if(i > 0)
			{
				_charsToSave += ",";
			}
			_charsToSave += usedChars[i];
		}
		
		PreviewLabs.PlayerPrefs.SetString ("usedChars", _charsToSave);

		mustSave = true;
	}

	public static void UpgradeCharacter(int index) {
		// Level never goes past charMaxLvl.
		if (characters[index].charLvl < characters[index].charMaxLvl) {
			characters[index].charLvl += 1;
			SaveCharacters();
		}
	}

	public static void DestroyPreparedChars() {
		for (int i = 5; i > 0; i--) {
			if(preparedCharacterObjects[i] != null) {
				Destroy(preparedCharacterObjects[i]);
			}
		}
	}

	
	/// <summary>
	/// Returns the streak day 1 to 5, or -1 if already claimed today. Example: claimed yesterday
	/// 20:00, now 09:00: 13 hours, earlier date, so streak+1, and 5 wraps to 1. Over 48 hours
	/// resets to 1.
	/// </summary>
	public static int GetDailyReward() {
		DateTime now = DateTime.Now;
		int totalDailyRewards = PreviewLabs.PlayerPrefs.GetInt("totalDailyRewards",0);
		// With no saved claim the default is two days ago, so either the 48-hour branch or the
		// date branch yields 1 on the first claim.
		DateTime lastDailyReward = DateTime.Parse(PreviewLabs.PlayerPrefs.GetString("lastDailyReward",now.Subtract(TimeSpan.FromDays(2.0f)).ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
		TimeSpan diff = now.Subtract(lastDailyReward);

		if(diff > TimeSpan.FromHours(48.0f)){
			totalDailyRewards = 1;
		}else if(lastDailyReward.Date < now.Date) {
			totalDailyRewards++;
			if(totalDailyRewards > 5)
				totalDailyRewards = 1;
		}else {
			return -1;
		}
		lastDailyReward = now;
		PreviewLabs.PlayerPrefs.SetString("lastDailyReward",lastDailyReward.ToString(CultureInfo.InvariantCulture));
		PreviewLabs.PlayerPrefs.SetInt("totalDailyRewards",totalDailyRewards);

		mustSave = true;
		return totalDailyRewards;
	}

	public static bool AddDiamonds(int value) {

		if (evo2 + value < 0)
			return false;
		
		evo2 += value;
		PreviewLabs.PlayerPrefs.SetInt("evo2", evo2);
		
		mustSave = true;
		return true;
	}

	public static void SaveFBStuff() {
		PreviewLabs.PlayerPrefs.SetBool("faceDone", faceDone);
		PreviewLabs.PlayerPrefs.SetString("faceID", faceID);
		PreviewLabs.PlayerPrefs.SetString("faceGender", faceGender);
		PreviewLabs.PlayerPrefs.SetInt("faceBirth", faceBirth);

		mustSave = true;
	}

	/// <summary>
	/// Requests public_profile; FacebookLoginSuccess receives every result but only acts when
	/// logged in.
	/// </summary>
	public static void LogInToFace() {
		List<string> _tempList = new List<string>() { "public_profile" };
		FB.LogInWithReadPermissions(_tempList, FacebookLoginSuccess);
	}

	private static void FacebookLoginSuccess(ILoginResult result) {
		if (FB.IsLoggedIn) {
			AccessToken token = AccessToken.CurrentAccessToken;
			faceID = token.UserId;

			GameAnalyticsSDK.GameAnalytics.SetFacebookId(faceID);
			foreach(string perm in token.Permissions) {
				if(perm == "public_profile") {
					// The Graph reply is handled by APICallBack.
					FB.API("me?fields=gender,age_range,birthday", HttpMethod.GET, APICallBack, null);
				}
			}
			// The coin reward is granted only while faceDone is false, and faceDone is saved right
			// after, so it is paid once.
			if(!faceDone) {
				ProfileManager.addCoins(GlobalVariables.facebookCoinsReward);
				AnalyticsManager.Instance.ResourceEvent(GlobalVariables.facebookCoinsReward, "Coins", "Reward", "FB_Login");
			}
			faceDone = true;
			SaveFBStuff();
		}
	}

	/// <summary>
	/// Birth year is estimated as the current year minus the age range minimum, e.g. minimum 18
	/// gives this year minus 18. An age failure is ignored and gender is still read; only "male" or
	/// "female" is stored.
	/// </summary>
	private static void APICallBack(IGraphResult result) {
		if(result.Error != null) {
			Debug.Log ("GetAPIError:" + result.Error);
		}else {
			try {

				IDictionary ageRange = result.ResultDictionary["age_range"] as IDictionary;

				try {
					int minAge = int.Parse(ageRange["min"].ToString());
					faceBirth = System.DateTime.Now.Year - minAge;
					GameAnalyticsSDK.GameAnalytics.SetBirthYear(faceBirth);
				}catch {

				}

				string _gender = result.ResultDictionary["gender"].ToString();
				if(_gender == "male") {
					GameAnalyticsSDK.GameAnalytics.SetGender(GameAnalyticsSDK.GA_Setup.GAGender.Male);
					faceGender = _gender;
				}else if(_gender == "female") {
					GameAnalyticsSDK.GameAnalytics.SetGender(GameAnalyticsSDK.GA_Setup.GAGender.Female);
					faceGender = _gender;
				}

				SaveFBStuff();
				
			}
			catch {
				Debug.Log("uzimanje podataka iz API neuspesno");
			}
		}
	}
}
