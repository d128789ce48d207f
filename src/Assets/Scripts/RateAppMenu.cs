/*
 * Opens the app's store page, tells ProfileManager to RemoveRate, then closes this Menu through
 * the parent MenuManager.
 */
using UnityEngine;

public class RateAppMenu : MonoBehaviour {

	public void Rate(){
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.Pet.Friends.Line.Match");
		ProfileManager.RemoveRate ();
		GetComponentInParent<MenuManager> ().CloseMenu (GetComponent<Menu> ());
	}
}
