using UnityEngine;

// Stays active (QuitManager finds it with GameObject.Find); only its panel is shown and hidden.
public class QuitQuestion : MonoBehaviour {

	public GameObject questionPanel;

	private System.Action yesAction;
	private System.Action noAction;

	public void Check (System.Action yes, System.Action no) {
		yesAction = yes;
		noAction = no;
		questionPanel.SetActive (true);
	}

	public void Yes () {
		System.Action _action = yesAction;
		Close ();
		if (_action != null) {
			_action ();
		}
	}

	public void No () {
		System.Action _action = noAction;
		Close ();
		if (_action != null) {
			_action ();
		}
	}

	private void Close () {
		yesAction = null;
		noAction = null;
		questionPanel.SetActive (false);
	}
}
