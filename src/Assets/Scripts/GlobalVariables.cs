using UnityEngine;

public class GlobalVariables : MonoBehaviour {

	// coin packs, bought with diamonds (PopUpCoinsScript)
	public static int[] coinsAmounts = { 1000, 2500, 6000, 15000 };
	public static int[] coinsCost = { 10, 22, 50, 120 };

	// diamond packs, bought in the store: small, medium, large, mega, giga, tera (PopUpGemsMenu, ZenvirixCMS)
	public static int[] gemsAmounts = { 10, 30, 65, 140, 400, 1000 };
	public static string[] gemsCost = { "$0.99", "$2.99", "$4.99", "$9.99", "$24.99", "$49.99" };

	public static string smallCoinPackPrice = "$0.99";
	public static string mediumCoinPackPrice = "$2.99";
	public static string largeCoinPackPrice = "$4.99";
	public static string megaCoinPackPrice = "$9.99";
	public static string gigaCoinPackPrice = "$24.99";
	public static string teraCoinPackPrice = "$49.99";

	public static int fullEnergyCost = 5;				// energy given for watching a video
	public static int upgradeEnergyCost = 20;			// diamonds for +2 maximum energy
	public static int moreMovesCost = 9;				// diamonds for more moves
	public static int dailyCoinsReward = 100;
	public static int dailyCoinsLastReward = 500;		// the fifth day
	public static int facebookCoinsReward = 500;
	public static string characterGrowUnlockLevelID = "3";	// characters can grow once this level is unlocked
	public static int energyCostToAddWhenWin = 0;

	public static bool disableBackBtn = false;
	public static bool showAddWhenShowMap = false;

	void Awake () {
		name = GetType().ToString();
		DontDestroyOnLoad (gameObject);
	}
}
