/*
 * Fills the gem shop labels from GlobalVariables on enable. A pack button starts a store purchase
 * through OpenIABGoogleInappManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUpGemsMenu : MonoBehaviour {
	public Text[] gemsAmount;
	public Text[] gemsCost;
	public Image[] gemsGoodDeal;
	public Sprite regularBtn;
	public Sprite goodDealBtn;
	public int addGemsSFX;
	public int removeAdsSFX;
	private string worldCurrency = "USD";
	private int price = 1;
	// Use this for initialization
	void OnEnable (){
		// gemsCost entries are already strings, so they are shown as they are.
		for (int i = GlobalVariables.gemsAmounts.Length - 1; i > -1; i--) {
			if(gemsAmount[i]){
				gemsAmount[i].text = GlobalVariables.gemsAmounts[i].ToString();
			}
			if(gemsCost[i]){
				gemsCost[i].text = GlobalVariables.gemsCost[i];
			}
				
		}
	}
	/// <summary>
	/// The argument is passed on as the pack index, and the sound plays whatever the purchase
	/// outcome.
	/// </summary>
	public void AddGems(int amount){
		OpenIABGoogleInappManager.activeObject.MakePurchase (amount);
		AudioCenter.instance.PlaySFX(addGemsSFX);
	}
}
