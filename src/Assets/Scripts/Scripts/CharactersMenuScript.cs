/*
 * Character menu screen that caches coins, action points and the point timer from ProfileManager.
 * Each frame it rewrites a text only when its value changed. The countdown is hidden whenever
 * points are full or showCounter is off. UpdateAllCards asks every card to refresh itself.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CharactersMenuScript : MonoBehaviour {

	public PopUpCharacterScript popUpCharacterUI;

	//all the character cards
	public CharacterCardScript[] charactersCards;

	private int oldCoins;
	private int oldAP;
	private int oldMaxAP;
	private TimeSpan oldTime;

	public Text textAP;
	public Text textCoin;
	public Text textTime;

	// for disabling the apparance of counter
	public CanvasGroup timeHolder;


	// Use this for initialization
	void Start () {
		oldCoins = ProfileManager.evo1;

		//timers
		oldAP = ProfileManager.curAP;
		oldMaxAP = ProfileManager.maxAP;
		oldTime = ProfileManager.counterAP;

		// texts set
		textAP.text = oldAP.ToString()+"/"+oldMaxAP.ToString();
		textCoin.text = oldCoins.ToString();
		// The countdown shows time left: intervalForAP minus the elapsed counterAP, as minutes and
		// seconds. An interval of 10:00 with 3:15 elapsed shows "06:45".
		TimeSpan inverted = ProfileManager.intervalForAP - oldTime;
		textTime.text = String.Format ("{0:D2}:{1:D2}", inverted.Minutes, inverted.Seconds);

		if (oldAP == oldMaxAP) { // visuals for ap
			timeHolder.alpha = 0;
		} else {
			timeHolder.alpha = 1;
		}
	}

	void Update(){

		if (oldCoins != ProfileManager.evo1) {
			oldCoins = ProfileManager.evo1;
			textCoin.text = oldCoins.ToString ();
		}

		if (oldAP != ProfileManager.curAP || oldMaxAP != ProfileManager.maxAP) {
			oldAP = ProfileManager.curAP;

			oldMaxAP = ProfileManager.maxAP;
			textAP.text = oldAP.ToString()+"/"+oldMaxAP.ToString();

		}
		if (textTime != null) {
			// Alpha 0 hides the countdown without turning it off. It only becomes visible again
			// when counterAP changes, not when points merely drop below the maximum.
			if (oldAP == oldMaxAP || !ProfileManager.showCounter) {
				timeHolder.alpha = 0;
			} else {
				if (oldTime != ProfileManager.counterAP) {
					oldTime = ProfileManager.counterAP;
					TimeSpan inverted = ProfileManager.intervalForAP - oldTime;
					textTime.text = String.Format ("{0:D2}:{1:D2}", inverted.Minutes, inverted.Seconds);
					timeHolder.alpha = 1;
				}
			}
		}
	}//METHOD

	public void UpdateAllCards(){
		for (int i = 0; i < charactersCards.Length; i++) {
			//UPDATE ALL CARDS
			if (charactersCards [i] != null) {
				charactersCards [i].UpdateCard ();
			}


		}
	}

}
