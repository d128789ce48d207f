using UnityEngine;
using GameAnalyticsSDK;

// Hands the game's analytics calls on to GameAnalytics. Nothing creates it: Instance finds it or makes it.
public class AnalyticsManager : MonoBehaviour {

	private static AnalyticsManager instance = null;

	public static AnalyticsManager Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType (typeof(AnalyticsManager)) as AnalyticsManager;
				if (instance == null) {
					GameObject _go = new GameObject ("AnalyticsManager");
					instance = _go.AddComponent<AnalyticsManager> ();
					DontDestroyOnLoad (_go);
				}
			}
			return instance;
		}
	}

	void Awake () {
		if (instance != null && instance != this) {
			Destroy (gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad (gameObject);
	}

	void OnDestroy () {
		if (instance == this) {
			instance = null;
		}
	}

	// Callers pass positive amounts both for what the player gets and for what he spends;
	// a negative amount is always spent.
	public void ResourceEvent (float amount, string currency, string itemType, string itemId) {
		GAResourceFlowType _flow = GAResourceFlowType.Source;
		if (amount < 0) {
			amount = -amount;
			_flow = GAResourceFlowType.Sink;
		} else if (IsSpent (currency, itemType, itemId)) {
			_flow = GAResourceFlowType.Sink;
		}
		GameAnalytics.NewResourceEvent (_flow, currency, amount, itemType, itemId);
	}

	public void CustomEvent (string eventName, float value) {
		GameAnalytics.NewDesignEvent (eventName, value);
	}

	public void BusinessEvent (string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature) {
		GameAnalytics.NewBusinessEvent (currency, amount, itemType, itemId, cartType, receipt, signature);
	}

	public void LevelStart (string level, int stars) {
		GameAnalytics.NewProgressionEvent (GAProgressionStatus.Start, level, "Stars_" + stars.ToString(), 0);
	}

	public void LevelFail (string level, int stars) {
		GameAnalytics.NewProgressionEvent (GAProgressionStatus.Fail, level, "Stars_" + stars.ToString(), 0);
	}

	public void LevelFinish (string level, int stars, int movesLeft) {
		GameAnalytics.NewProgressionEvent (GAProgressionStatus.Complete, level, "Stars_" + stars.ToString(), movesLeft);
	}

	// Diamonds spent on coins, energy or moves (an in-app pack, named small..tera, brings them in);
	// energy spent on starting or restarting a level (it comes in at the game start and every 10 minutes).
	private static bool IsSpent (string currency, string itemType, string itemId) {
		if (currency == "Gems") {
			return itemType == "Purchase" && !IsInAppPack (itemId);
		}
		if (currency == "Energy") {
			return itemType == "Gameplay" && itemId != "Game_Start" && itemId != "10_Min_Mark";
		}
		return false;
	}

	private static bool IsInAppPack (string itemId) {
		switch (itemId) {
		case "small":
		case "medium":
		case "large":
		case "mega":
		case "giga":
		case "tera":
			return true;
		}
		return false;
	}
}
