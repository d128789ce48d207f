/*
 * On enable, shows the help string indexed by ProfileManager.helpText. When characterButton is
 * assigned, it is shown instead of normalButton only for index 1.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using ArabicSupport;

public class HelpScreen : MonoBehaviour
{
	public Text helpText;

	public GameObject characterButton;
	public GameObject normalButton;


	void OnEnable()
	{
		helpText.text = LanguageManager.help[ProfileManager.helpText];
		if (characterButton != null)
		{
			if (ProfileManager.helpText == 1)
			{
				characterButton.SetActive(true);
				normalButton.SetActive(false);
			}
			else
			{
				characterButton.SetActive(false);
				normalButton.SetActive(true);
			}
		}
	}
}
