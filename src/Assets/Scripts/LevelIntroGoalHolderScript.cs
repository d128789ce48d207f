/*
 * Sets a goal's sprite and number text for the level intro display.
 */
using UnityEngine;
using UnityEngine.UI;
using ArabicSupport;

public class LevelIntroGoalHolderScript : MonoBehaviour 
{
	public Image goalSprite;
	public Text goalText;


	public void Initialise(Sprite sprajt, string number)
	{
		goalSprite.sprite = sprajt;
		goalText.text = number;
	}
}
