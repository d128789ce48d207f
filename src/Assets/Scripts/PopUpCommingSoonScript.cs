/*
 * Forwards a button press to ProfileManager.ShowCommingSoon and keeps no state.
 */
using UnityEngine;

public class PopUpCommingSoonScript : MonoBehaviour {

	
	public void ShowedCommingSoon(){
		ProfileManager.ShowCommingSoon ();
	}
}
