/*
 * Drives a loading intro: when enabled it fills localized hint and label texts, it keeps the intro
 * canvas alive across scene loads, reports load progress on a fill bar, and plays an IntroOut
 * animation on itself and the tiger, either at once or after a delay.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TransitionScript : MonoBehaviour {

	public GameObject introCanvas;
	public Image fillBar;
	public GameObject tiger2D;
	public Text tipsText;
	public Text[] allTexts;
	
	private void OnEnable()
	{
		tipsText.text = LanguageManager.GetHint();
		LanguageManager.ChangeTexts( allTexts );
	}
	
	private void Awake()
	{
		DontDestroyOnLoad( introCanvas );
	}
	
	public void UpdateFillBar( float percent )
	{
		fillBar.fillAmount = percent;
	}

	/// <summary>
	/// A delay of zero or less fires both triggers in the same frame, and no coroutine is started.
	/// </summary>
	public void IntroOut( float _delay = 0 )
	{
		if( _delay > 0 )
		{
			StartCoroutine( IntroOutDelayed( _delay ) );
		}
		else
		{
			GetComponent<Animator>().SetTrigger("IntroOut");
			tiger2D.GetComponent<Animator>().SetTrigger("IntroOut");
		}
	}

	IEnumerator IntroOutDelayed( float _delay )
	{
		yield return new WaitForSeconds( _delay );
		GetComponent<Animator>().SetTrigger("IntroOut");
		tiger2D.GetComponent<Animator>().SetTrigger("IntroOut");
	}

	private void DeleteSelf()
	{
		Destroy( introCanvas );
	}

}
