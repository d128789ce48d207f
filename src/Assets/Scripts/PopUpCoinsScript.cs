/*
 * Drives the coin shop pop-up: on enable it fills each pack's amount and price labels from
 * GlobalVariables and shows the current coin total. AddCoins trades diamonds for a coin pack, then
 * plays the feedback. If that trade is refused, it opens the diamonds menu instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUpCoinsScript : MonoBehaviour {

	public Text[] coinsAmount;
	public Text[] coinsCost;
	public Image[] coinsGoodDeal;
	public Sprite regularBtn;
	public Sprite goodDealBtn;
	public Text currentCoinsText;
	public Transform coinsGainPlaceHolder;
	public GameObject coinsGainParticles;
	public MenuManager menuMgr;
	public Menu diamondsMenu;
	public int getCoinsSFX;
	// Use this for initialization
	void OnEnable(){
		// Walks every pack index from last to first; both label arrays must be at least as long as
		// GlobalVariables.coinsAmounts, and a missing entry is skipped.
		for (int i = GlobalVariables.coinsAmounts.Length - 1; i > -1; i--) {
			if(coinsAmount[i]){
				coinsAmount[i].text = GlobalVariables.coinsAmounts[i].ToString();
			}
			if(coinsCost[i]){
				coinsCost[i].text = GlobalVariables.coinsCost[i].ToString();
			}
				
		}

		UpdateCoinsText ();
	}
	
	/// <summary>
	/// The argument is a pack index into the GlobalVariables arrays, not a coin count; the coins
	/// are granted only when AddDiamonds with the negated cost returns true.
	/// </summary>
	public void AddCoins(int amount){
		if (ProfileManager.AddDiamonds (-GlobalVariables.coinsCost [amount])) {
			ProfileManager.addCoins (GlobalVariables.coinsAmounts [amount]);
			UpdateCoinsText ();
			AnalyticsManager.Instance.ResourceEvent (GlobalVariables.coinsCost [amount], "Gems", "Purchase", "Coins_Pack"+amount.ToString());
			AnalyticsManager.Instance.ResourceEvent (GlobalVariables.coinsAmounts [amount], "Coins", "Purchase", "Pack" + amount.ToString());
			// The particle copy is placed at the placeholder's world position without being
			// parented, and ParticleSystemAutoDestroy is attached to it.
			GameObject _go = Instantiate (coinsGainParticles);
			_go.AddComponent<ParticleSystemAutoDestroy>();
			_go.transform.position = coinsGainPlaceHolder.position;
			AudioCenter.instance.PlaySFX (getCoinsSFX);
		}else{
			menuMgr.TempShowMenu(diamondsMenu);
		}
	}
	void UpdateCoinsText(){
		currentCoinsText.text = ProfileManager.evo1.ToString();
	}
	
}
