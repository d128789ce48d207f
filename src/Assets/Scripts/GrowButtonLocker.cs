/*
 * On each enable, shows the lock overlay and disables this button's click, animation and sound
 * components unless ProfileManager.allowCharacterGrow is true.
 */
using UnityEngine;
using UnityEngine.UI;

public class GrowButtonLocker : MonoBehaviour 
{
	public GameObject growButtonLocker;


	void OnEnable()
	{
		bool state = ProfileManager.allowCharacterGrow;
		growButtonLocker.SetActive(!state);
		GetComponent<Button>().enabled = state;
		GetComponent<Animator>().enabled = state;
		GetComponent<ButtonSoundsScript>().enabled = state;
	}
}
