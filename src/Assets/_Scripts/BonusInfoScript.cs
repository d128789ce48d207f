/*
 * Shows a bonus multiplier badge by swapping its sprite and playing the show or hide clip on the
 * attached Animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class BonusInfoScript : MonoBehaviour 
{
	public Sprite[] bonusSprites;
	private Animation thisAnimation;
	public string animShow;
	public string animHide;
	public Image multiplierImage;

	void Start () 
	{
		thisAnimation = GetComponent<Animation>();
	}

	public void ShowBonus(int index)
	{
		multiplierImage.sprite = bonusSprites[index];
		thisAnimation.Stop();
		thisAnimation.Play (animShow);
	}

	public void HideBonus()
	{
		thisAnimation.Play (animHide);
	}

	public void ResetAnim()
	{
		// Rewinding the show clip and sampling it puts the badge back in its starting pose right
		// away.
		multiplierImage.sprite = bonusSprites [0];
		thisAnimation.Rewind (animShow);
		thisAnimation.Sample ();
	}
}
