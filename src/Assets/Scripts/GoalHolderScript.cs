/*
 * Shows one goal's sprite and text and drives optional Animator triggers for number updates,
 * checking and resetting. The triggers are skipped when no Animator is attached.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using ArabicSupport;

public class GoalHolderScript : MonoBehaviour 
{
	public Image goalSprite;
	public Text goalText;
	
	private bool hasAnimator;
	private Animator goalAnimator;
	
	private bool isChecked;
	
	public ParticleSystem goalCheckParticles;
	
	
	
	void Awake()
	{
		goalAnimator = GetComponent<Animator>();
		if (goalAnimator != null)
		{
			hasAnimator = true;
		}
	}
	
	
	public void Initialise(Sprite goalSymbol, string text)
	{
		goalSprite.sprite = goalSymbol;
		goalText.text = text;
	}
	
	
	public void UpdateText(string text)
	{
		goalText.text = text;
		if (hasAnimator)
		{
			goalAnimator.SetTrigger("UpdateNumber");
		}
	}
	
	
	public void Check()
	{
		isChecked = true;
		if (hasAnimator)
		{
			goalAnimator.SetTrigger("Check");
		}
	}
	
	
	public void Reset()
	{
		// The Reset trigger fires only when Check ran since the last reset, and the flag is then
		// cleared.
		if (hasAnimator && isChecked)
		{
			goalAnimator.SetTrigger("Reset");
		}
		isChecked = false;
	}
	
	
	public void ShootParticles()
	{
		if (goalCheckParticles)
		{
			goalCheckParticles.Play();
		}
	}
}
