/*
 * Slot-machine display for one color. The Animation on the same object rolls from the first image
 * to the second. A new color is refused while the roll is playing. The power-up icon only switches
 * when NowChangePowerUp is called.
 */
using UnityEngine.UI;
using UnityEngine;

public class ColorSlotScript : MonoBehaviour {

	//for changing the colors of slot machine image
	public Image firstSlot;
	public Image secondSlot;

	public Color activeColor;
	public Color inactiveColor;

	private Animation thisAnimation;

	//pu
	public Image powerUpIcon;
	private Sprite newPowerUp;


	public void ResetSlot(){
		firstSlot.color = inactiveColor;
		secondSlot.color = inactiveColor;
		powerUpIcon.enabled = false;
	}

	public void SetSprite(Sprite sprajt, Sprite powerUp){
		// Rewind plus Sample snap the animation to its first frame before both images show the
		// same sprite.
		thisAnimation = GetComponent<Animation> ();
		thisAnimation.Rewind();
		thisAnimation.Sample();

		firstSlot.sprite = sprajt;
		firstSlot.color = activeColor;

		secondSlot.color = activeColor;
		secondSlot.sprite = sprajt;
		powerUpIcon.enabled = true;
		powerUpIcon.sprite = powerUp;
	}

	//CHANGE TO ANOTHER COLOR
	public bool ChangeSprites(Sprite secondSprite, Sprite secondPowerUp){
		thisAnimation = GetComponent<Animation> ();
		// Returns false and changes nothing while the roll plays, so callers must try again.
		// Otherwise the shown sprite moves to the first image and the new one goes second.
		if (thisAnimation.isPlaying) {
			return false;
		} else {
			firstSlot.sprite = secondSlot.sprite;
			thisAnimation.Rewind ();
			secondSlot.sprite = secondSprite;
			newPowerUp = secondPowerUp;
			thisAnimation.Play ();

			return true;
		}
	}

	// GUI
	//callback
	public void NowChangePowerUp(){
		// Uses the icon stored by the last accepted ChangeSprites call.
		powerUpIcon.sprite = newPowerUp;
	}
} //CALSS
